/*
 * Holds connection settings: a TCP section, an MQTT section, a host, a port and a role number,
 * plus a flag that defaults to enabling MQTT.
 */
using MIVOVEX.SokCall.Services;

namespace MIVOVEX.SokCall.Mqtt
{
    public class ConfigModel
    {
        private TcpConf _tcpConf;
        /// <summary>
        /// 是否启用Mqtt服务
        /// </summary>
        public bool IsOpenMqtt { get; set; } = true;

        public TcpConf tcpConf
        {

            // Creates a default TcpConf on first read, so this getter never returns null, and
            // assigning null makes the next read build a fresh one; mqttOb works the same way.
            get
            {
                if (_tcpConf==null)
                {
                    _tcpConf = new TcpConf();
                }
                return _tcpConf;
            }
            set
            {
                _tcpConf = value;

            }
        }


        private MqttOb _mqttOb;
        public MqttOb mqttOb
        {
            get {

                if (_mqttOb == null)
                {
                    _mqttOb = new MqttOb();
                }
                return _mqttOb;
            }
            set { _mqttOb = value; }
        }

        public string Sckhost { get; set; }


        public int Port { get; set; }
        /// <summary>
        /// 用户角色根据用户类型去分配任务
        /// </summary>
        public int RoleType { get; set; }

    }
}
