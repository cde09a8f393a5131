/*
 * Backs the service agreement window and offers a single command that closes the window given to
 * the constructor.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 服务协议窗口的viewModel
    /// </summary>
    public class UserAgreementWinViewModel : BaseViewModel
    {
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public RelayCommand CloseWinCommand { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="win">协议窗口</param>
        public UserAgreementWinViewModel(Window win) : base(win)
        {
            // Created without a canExecute predicate, so the command is always executable.
            CloseWinCommand = new RelayCommand(() => { CloseWindow(); });
        }
    }
}
