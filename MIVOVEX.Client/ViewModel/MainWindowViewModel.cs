/*
 * Backs the main window: it builds a short header from the cached nickname and a role label. Its
 * commands open the settings dialog that matches the role, open help, and minimize or close the
 * window. After a settings dialog closes, the header is rebuilt if the cached nickname changed.
 */
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Client.Helper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows.Controls;
using System.Windows;

namespace MIVOVEX.Client.ViewModel
{
    public class MainWindowViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// The window passed to the constructor, used by the minimize and close commands.
        /// </summary>
        Window mainWin = null;
        public MainWindowViewModel(Window win)
        {
            mainWin = win;
            InitBaseInfo();
            RegisterCommand();
        }
        private string iconSource;

        /// <summary>
        /// Unlike the other setters here, this one raises a change only when the value actually
        /// differs.
        /// </summary>
        public string IconSource
        {
            get { return iconSource; }
            set {
                if (iconSource != value)
                {
                    iconSource = value;
                    base.RaisePropertyChanged("IconSource");
                }
            }
        }

        /// <summary>
        /// Reads AppDataCache.UserInfo directly, so a user must be cached before this view model is
        /// created.
        /// </summary>
        private void InitBaseInfo()
        {
            UserName = AppDataCache.UserInfo.nickname;
            switch (AppDataCache.UserInfo.userrole)
            {
                case MIVOVEX.Entity.Enum.UserRole.Host:
                    // These label strings are also compared in ShowUserInfoCommand, so changing
                    // them here changes which settings dialog opens.
                    UserRole = "(主机)";
                    break;
                case MIVOVEX.Entity.Enum.UserRole.Extend:
                    UserRole = "(分机)";
                    break;
                default:
                    UserRole = string.Empty;
                    break;
            }
            // Names longer than 5 characters are cut to 5 plus "...": "Alexander" with role "(主机)"
            // gives "Alexa...(主机)"; a null nickname would throw on Length.
            ShortUserAccountInfo = (UserName.Length > 5 ? UserName.Substring(0,5)+"...": UserName) + UserRole;
            // The wait overlay starts hidden.
            ShowWaitGrid = System.Windows.Visibility.Collapsed;
        }
        private void RegisterCommand()
        {
            ShowUserInfoCommand = new RelayCommand(() =>
            {
                Window win = null;
                // The host check compares the display label, so only "(主机)" opens the host
                // settings window.
                if (UserRole == "(主机)")
                {
                    win = new MainUserSettingWin();
                    win.ShowDialog();
                }
                else
                {
                    win = new UserSettingWin();
                    win.ShowDialog();
                }
                // ShowDialog blocks until the dialog closes, so this re-reads the nickname after
                // any rename made there and rebuilds the header with the same truncation rule.
                if (this.UserName != AppDataCache.UserInfo.nickname)
                {
                    this.UserName = AppDataCache.UserInfo.nickname;
                    ShortUserAccountInfo = (UserName.Length > 5 ? UserName.Substring(0, 5) + "..." : UserName) + UserRole;
                }
            });
            ShowHelperInfoCommand = new RelayCommand(() =>
            {
                RedirectWebHelper.RedirectHelpCenter();
            });
            // Both window commands do nothing if no window was passed in.
            MinMainWinCommand = new RelayCommand(() => { if (mainWin != null) { mainWin.WindowState = WindowState.Minimized; } });
            CloseMainWinCommand = new RelayCommand(() => { if (mainWin != null) { mainWin.Close(); } });
        }
        #region properties
        /// <summary>
        /// 关闭主窗口
        /// </summary>
        public RelayCommand CloseMainWinCommand { get; private set; }
        /// <summary>
        /// 最大化主窗口
        /// </summary>
        public RelayCommand MaxMainWinCommand { get; private set; }
        /// <summary>
        /// 最小化主窗口
        /// </summary>
        public RelayCommand MinMainWinCommand { get; private set; }

        public RelayCommand ShowHelperInfoCommand { get; set; }
        public RelayCommand ShowUserInfoCommand { get; set; }

        private System.Windows.Visibility showWaitGrid;
        public System.Windows.Visibility ShowWaitGrid
        {
            get { return showWaitGrid; }
            set { showWaitGrid = value; RaisePropertyChanged("ShowWaitGrid"); }
        }
        private string shortUserAccountInfo;
        /// <summary>
        /// 显示帐号信息，包括名字和（主机或分机）
        /// </summary>
        public string ShortUserAccountInfo
        {
            get { return shortUserAccountInfo; }
            set { shortUserAccountInfo = value; RaisePropertyChanged("ShortUserAccountInfo"); }
        }

        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; RaisePropertyChanged("UserName"); }
        }

        private string userRole;
        public string UserRole
        {
            get { return userRole; }
            set { userRole = value; RaisePropertyChanged("UserRole"); }
        }
        #endregion
    }
}
