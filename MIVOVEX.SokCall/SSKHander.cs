/*
 * Stores the login settings in one static ConfigModel and starts the links to the print server.
 * SpSokRunAsync first fetches the socket and MQTT settings over HTTP and checks that everything
 * needed is present. It then runs the MQTT connection and the socket setup in parallel and waits
 * for both. HostSendPrinting hands task IDs to ProketPri for printing.
 */
using MIVOVEX.SokCall.Mqtt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MIVOVEX.SokCall
{
    public class SSKHander
    {

        /// <summary>
        /// Shared by every instance and by the services; each constructor call overwrites it.
        /// </summary>
        public static ConfigModel configModel = new ConfigModel();


        public static MqttService _MqttService = MqttService.CreateInstance();


        /// <summary>
        /// 构造打印参数
        /// </summary>
        /// <param name="username"></param>
        /// <param name="userpwd"></param>
        /// <param name="roletype"></param>
        /// <param name="openid"></param>
        /// <param name="hosturl"></param>
        public SSKHander(string username, string userpwd, int roletype, string openid, string hosturl, string userid)
        {
            configModel.tcpConf.username = username;
            // The password is stored in openid, and DefaultHeaders later decrypts it as Base64
            // Triple DES text.
            configModel.tcpConf.openid = userpwd;
            configModel.tcpConf.wxopenid = openid;
            configModel.tcpConf.hosturl = hosturl;
            configModel.tcpConf.userid = userid;
            configModel.RoleType = roletype; //1客户端2打印机
        }


        public void SpSokRunAsync(Action<SokEnumn> act)
        {
            try
            {
                //获取服务端域名地址,获取分配的ip跟端口
                Services.PriServics.ConfigHost();

                if (string.IsNullOrWhiteSpace(configModel.tcpConf.hosturl)) throw new Exception("获取服务器域名无效.");

                if (string.IsNullOrWhiteSpace(configModel.tcpConf.userid)) throw new Exception("无法获取当前用户唯一标识");
                if (string.IsNullOrWhiteSpace(configModel.tcpConf.sckhost)) throw new Exception("无法获取远程主机ip");
                if (configModel.tcpConf.port < 1) throw new Exception("无法获取远程主机端口号");
                // Requires either wxopenid, or both username and password, matching the two
                // signing paths in DefaultHeaders.
                if (string.IsNullOrWhiteSpace(configModel.tcpConf.wxopenid)
                    && (string.IsNullOrWhiteSpace(configModel.tcpConf.username) || string.IsNullOrWhiteSpace(configModel.tcpConf.openid))
                    )
                    throw new Exception("获取当前用用户标识无效");


         
                // MQTT starts only for role 1 with IsOpenMqtt set, while the socket setup always
                // runs. The call blocks until both tasks end.
                Task.WaitAll(new Task[]
                {
                    Task.Factory.StartNew(()=> {
                        //如果是直连则不连接
                        if (configModel.RoleType == 1 && configModel.IsOpenMqtt)
                        {
                            //直开mqtt
                            _MqttService.DefaultConnection(configModel.mqttOb, act);
                        }
                    }),
                    Task.Factory.StartNew(()=> {
                        PriScoket.SokSetup.sokSetup.RunAsync(act);
                    })

                });
            }
            catch (Exception es)
            {
                // A failure inside WaitAll arrives wrapped; its cause's message is passed on, with
                // the original as the inner exception.
                throw new Exception((es as AggregateException)?.GetBaseException().Message ?? es.Message, es);
            }
        }

        public void SpMQTTRunAsyunc(Action<SokEnumn> act)
        {
        }

        /// <summary>
        /// 主机发送数据
        /// </summary>
        /// <param name="pritasks"></param>
        public static void HostSendPrinting(List<string> pritasks, Action<bool> act)
        {
            // A null or empty list does nothing; otherwise each ID becomes its own background
            // print job.
            if (pritasks == null || !pritasks.Any()) return;
            SysPri.ProketPri.PriRunAsync(pritasks, act);
        }


    }
}
