/*
 * Gives the extension user settings window its view model; it only passes the window on to
 * BaseUserSettingViewModel.
 */
using System.Windows;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 分机用户设置窗口
    /// </summary>
    public class UserSettingWinViewModel : BaseUserSettingViewModel
    {
        public UserSettingWinViewModel(Window win)
            : base(win)
        {
        }
    }
}
