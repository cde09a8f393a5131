using MIVOVEX.SokCall.PriScoket;
using System.Collections.Generic;

namespace MIVOVEX.SokCall
{
    public class SokEnumnModel
    {

        //1 表示mqtt触发
        //2.发送任务
        //网络检测
        public bool status { get; set; } = false;

        /// <summary>
        /// mqtt 任务通知
        /// </summary>
        public bool IsMqttNotice { get; set; } = false;
        public string reason { get; set; } = "无法建立连接";

        /// <summary>
        /// 打印任务的接收
        /// </summary>
        public List<string> pw_select_ids = new List<string>();

    }
}
