/*
 * Adds one extra text, GuideMsg, to the tip popup view model and passes every other argument
 * unchanged to TipBaseViewModel.
 */
using System;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 新手指引弹窗（TipWinGuide）绑定视图处理
    /// </summary>
    public class TipWinGuideViewModel : TipBaseViewModel
    {
        /// <summary>
        /// 指引内容
        /// </summary>
        public string GuideMsg { get; set; }

        public TipWinGuideViewModel(string title, string tipMsg, string guideMsg, string confirmContent, bool isShowConfirmBtn, string cancelContent, bool isShowCancelBtn, bool isShowCloseButton, Action callback, Action cancelback)
            : base(title, tipMsg, confirmContent, isShowConfirmBtn, cancelContent, isShowCancelBtn, isShowCloseButton, callback, cancelback)
        {
            // Set after the base constructor has built the commands; like the base properties, it
            // raises no change notification.
            GuideMsg = guideMsg;
        }
    }
}
