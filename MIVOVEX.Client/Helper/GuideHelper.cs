/*
 * Tells the server that the new-user guide was completed or skipped, and only when the reply code
 * is 200 marks the cached account as having seen the guide.
 */
using MIVOVEX.BLL;
using MIVOVEX.Common;

namespace MIVOVEX.Client.Helper
{
    /// <summary>
    /// 新手指引
    /// </summary>
    public class GuideHelper
    {
        /// <summary>
        /// 唯一实例
        /// </summary>
        public static GuideHelper Instance { get; } = new GuideHelper();

        /// <summary>
        /// 新手指引完成（或跳过）：通知服务端，并标记当前账户已显示过指引（引导示范只显示一次）
        /// </summary>
        public void GuideComplete()
        {
            var result = new PrinterBiz().GuideComplete();
            // Any other code only logs the message, so the cached guide flag keeps its old value.
            if (result.Code != 200)
            {
                Logger.Error("新手指引完成通知失败：" + result.Msg);
                return;
            }
            AppDataCache.AccountInfo.guide = true;
        }
    }
}
