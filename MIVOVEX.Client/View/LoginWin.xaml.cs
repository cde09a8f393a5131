/*
 * Runs the login window, which swaps AccountLoginView and WeChatLoginView in and out of loginMain
 * and reacts to messages from MessageManager. The constructor must call InitializeComponent first,
 * because loginCanvas and the other named elements exist only after it. The handler is registered
 * with MessageManager in the constructor, while the first login view is picked only on Loaded,
 * from a system INI setting. Incoming messages switch the login view, pass agreement state to the
 * current view, toggle the wait overlay through LoginViewModel.LoadGridVisi, or open the password
 * windows. On success, the main window (or its first-run guide) replaces this window.
 */
using System;
using MIVOVEX.BLL;
using MIVOVEX.Client.ViewModel;
using MIVOVEX.Common;
using MIVOVEX.Common.Interface;
using System.Windows;
using System.Windows.Input;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// Interaction logic for LoginWin.xaml
    /// </summary>
    public partial class LoginWin : Window
    {
        LoginViewModel model = null;
        public LoginWin()
        {
            this.InitializeComponent();
            model = new LoginViewModel(this);
            this.DataContext = model;
            InitAppCanvas.Init(this.loginCanvas);
            InitMessager();
        }

 
        private void loginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The second argument is passed as a default string; whatever text comes back must
            // parse as "true" or "false" for Convert.ToBoolean.
            bool isWechatLogin = Convert.ToBoolean(INIHelper.ReadSysSetIni("IsWechatLogin", "true"));
            if (isWechatLogin == true)
            {
                this.loginMain.Content = new WeChatLoginView();
            }
            else
            {
                this.loginMain.Content = new AccountLoginView();
            }

        }

        private void InitMessager()
        {
            MessageManager.InitMessage(this, HandleMessage);
        }
        private void HandleMessage(MessageEntity message)
        {
            switch (message.messageType)
            {
                case MessageType.AccountLogin:
                    this.loginMain.Content = new AccountLoginView();
                    break;
                case MessageType.WeChatLogin:
                    this.loginMain.Content = new WeChatLoginView();
                    break;
                case MessageType.Agreement:
                    // Hands the agreement state to whichever login view is shown now; the message
                    // payload is unboxed as a bool.
                    IArgeement iArg = this.loginMain.Content as IArgeement;
                    iArg.isAgree = (bool)message.Message;
                    break;
                case MessageType.HideWaitGrid:
                    // Reads the view model back from DataContext before changing the wait
                    // overlay's visibility.
                    model = this.DataContext as LoginViewModel;
                    model.LoadGridVisi = Visibility.Collapsed;
                    break;
                case MessageType.ShowWaitGrid:
                    model = this.DataContext as LoginViewModel;
                    model.LoadGridVisi = Visibility.Visible;
                    break;
                case MessageType.LoginSuccess:
                    // Close comes last, after ShowMainWindow has made another window
                    // Application.Current.MainWindow and shown a window, so closing the login
                    // window does not leave the app without a main window.
                    this.Hide();
                    this.ShowMainWindow();
                    this.Close();
                    break;
                case MessageType.ModifyPwd:
                    model = this.DataContext as LoginViewModel;
                    // The wait overlay is collapsed before the password window opens, so it is not
                    // left showing behind it.
                    model.LoadGridVisi = Visibility.Collapsed;
                    this.ShowModifyPwdWindow();
                    break;

                case MessageType.ForgetPwd:
                    // Opened modelessly; the login window stays open and responsive.
                    ForgetPwdWin win = new ForgetPwdWin();
                    win.Show();
                    break;

                default:
                    break;
            }
        }

        private void ShowMainWindow()
        {
            MainWindow win = new MainWindow();
            // Set before the guide check, so the new window is the application's main window even
            // while only the guide is visible.
            System.Windows.Application.Current.MainWindow = win;
            // 新手指引只显示一次：未显示过的账户先进入指引，指引结束后由指引窗口显示主窗口
            if (!AppDataCache.AccountInfo.guide)
            {
                new Guide.MainWindowGuide(win).Show();
                return;
            }
            win.Show();
        }

        private void ShowModifyPwdWindow()
        {
            ModifyPwdWin win = new ModifyPwdWin();
            win.Show();
        }

        private void loginWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer pressed; the empty catch keeps
                // that from ending the app.
                this.DragMove();
            }
            catch { }
        }
    }
}
