/*
 * Backs the start dialog of a guide step, exposing its texts and two commands. Start closes the
 * dialog and, for the first step only, asks the guide main window on MainGuide to drop its
 * overlay. It then signals the calling page on msgToken. Skip closes the dialog and sends
 * SkipShowMain on MainGuide.
 */
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Common;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 进入新手指引（StartMIVOVEX）绑定视图处理：开始或跳过
    /// </summary>
    public class StartMIVOVEXViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// 提示内容
        /// </summary>
        public string Msg { get; private set; }
        /// <summary>
        /// 开始按钮文字
        /// </summary>
        public string BtnContent { get; private set; }
        /// <summary>
        /// 开始指引
        /// </summary>
        public RelayCommand StartCommand { get; private set; }
        /// <summary>
        /// 跳过指引
        /// </summary>
        public RelayCommand SkipCommand { get; private set; }
        #endregion

        /// <summary>
        /// msgToken：打开此窗口的指引页面的消息令牌；isStart：是否为指引的开始（开始时去掉指引主窗口的遮罩）
        /// </summary>
        public StartMIVOVEXViewModel(Window win, string msg, string content, string msgToken, bool isStart)
            : base(win)
        {
            Msg = msg;
            BtnContent = content;
            // 命令捕获了构造参数（闭包），须 keepTargetAlive（见 TipBaseViewModel）
            StartCommand = new RelayCommand(() =>
            {
                // The dialog closes before any message is sent, so handlers that open new windows
                // run after it is gone.
                CloseWindow();
                if (isStart)
                {
                    // Sent only when isStart is true; later steps use the dialog without touching
                    // the overlay.
                    MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ShadowGrid }, ConstField.MainGuide);
                }
                //主机、分机指引页面都以此消息显示指引提示
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.WxPrintSetEnd }, msgToken);
            }, true);
            // Skip sends nothing on msgToken, so the calling page does not receive WxPrintSetEnd.
            SkipCommand = new RelayCommand(() =>
            {
                CloseWindow();
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.SkipShowMain }, ConstField.MainGuide);
            }, true);
        }
    }
}
