using MIVOVEX.SokCall.Enumn;
using MIVOVEX.SokCall.Services;
using System;
using System.Collections.Generic;

namespace MIVOVEX.SokCall.Mqtt
{
    /// <summary>
    /// MQTT settings. The credential, URL and client id fields are stored encrypted and are
    /// decrypted on every get.
    /// </summary>
    public class MqttOb
    {
        /// <summary>
        /// 连接地址
        /// </summary>
        public string MQttHost { get; set; }
        /// <summary>
        /// 端口
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        private string username;
        /// <summary>
        /// Decrypted on every read. The setter stores the value as given, so callers must assign
        /// the already encrypted text.
        /// </summary>
        public String UserName { get { return DEncrypt.Decrypt(username); } set { username = value; } }
        /// <summary>
        /// 密码
        /// </summary>
        private string pwd;
        public String Pwd { get { return DEncrypt.Decrypt(pwd); } set { pwd = value; } }

        /// <summary>
        /// 用于客户端登录标识
        /// </summary> 
        public string UserId { get; set; }
        /// <summary>
        /// 获取配置文件推送任务
        /// </summary>
        public List<string> Topic { get; set; }
        /// <summary>
        /// 推送打印结果
        /// </summary>
        public List<string> CallBackTopic { get; set; }
        /// <summary>
        /// 订阅信息过滤
        /// </summary>
        public string EndMsg { get; set; }
        /// <summary>
        /// 消息级别
        /// </summary>
        public byte[] QosLevels { get; set; } = { MQTTQoSEum.QOS_LEVEL_EXACTLY_ONCE };

        /// <summary>
        /// 是否启用SSL加密连接
        /// </summary>
        public bool SeCurs { get; set; } = false;
        /// <summary>
        /// 保留
        /// </summary>
        public ushort keepAlivePeriod { get; set; }= 60;
        /// <summary>
        /// 保留一个会话
        /// </summary>
        public bool CleanSession { get; set; } = true;
        /// <summary>
        /// 远程地址
        /// </summary>
        private string brokerurl;
        public string BrokerUrl { get { return DEncrypt.Decrypt(brokerurl); } set { brokerurl = value; } }
        /// <summary>
        /// 配置文件clientid
        /// </summary>
        private string clientid;
        public String ClientId { get { return DEncrypt.Decrypt(clientid); } set { clientid = value; } }


    }
}
