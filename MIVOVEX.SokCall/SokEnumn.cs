/*
 * Status codes passed to the connection callbacks of both the MQTT and TCP services.
 */
namespace MIVOVEX.SokCall
{
    public enum SokEnumn
    {
        ForcedOffline = 10,
        OnlineReminder = 20,
        //提示通信异常
        AbnormalCommunication = 30,
        TCPMQTTException=40,
        MQTTTCP_Offline=50,
        MQTTTCP_Online=51


    }
}
