/*
 * Drives the last guide step. NextCommand closes this guide window and shows the completion tip
 * over the guide main window. The tip's callback sends CompleteGuide on the MainGuide token.
 */
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 添加打印机指引（AddPrinterGuide）、分机列表指引（FJListWinGuide）绑定视图处理
    /// </summary>
    public class AddPrinterGuideViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// 下一步：完成新手指引
        /// </summary>
        public RelayCommand NextCommand { get; private set; }
        #endregion

        /// <summary>
        /// win：此指引窗口（其 Owner 为新手指引主窗口）
        /// </summary>
        public AddPrinterGuideViewModel(Window win)
            : base(win)
        {
            NextCommand = new RelayCommand(() =>
            {
                // Owner is read before CloseWindow, so the completion tip can still be parented to
                // the guide main window after this window closes.
                Window owner = mainWin.Owner;
                CloseWindow();
                TipWinHelper.CustomerWinGuide(owner, "新手指引", "新手指引已完成！", "现在开始使用云打印吧。", "完成", true, string.Empty, false, false, () =>
                {
                    MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.CompleteGuide }, ConstField.MainGuide);
                });
            });
        }
    }
}
