/*
 * Change-password dialog. Its view model gets the window, and the DataContext is set before
 * InitializeComponent, so the bindings pick it up as they are created. The window can be dragged
 * with the left mouse button.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// ChangePwdWin.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePwdWin : BaseWindow
    {
        private ChangePwdWinViewModel model = null;

        public ChangePwdWin()
        {
            model = new ChangePwdWinViewModel(this);
            this.DataContext = model;
            this.InitializeComponent();
        }

        private void ChangePwdWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMoveWindow();
        }

        /// <summary>
        /// 密码框内容同步到视图模型
        /// </summary>
        private void Pwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // All three boxes share this handler, and it copies every box each time, so the view
            // model matches all three whichever box raised the event.
            model.OldPassword = txtOldPwd.Password;
            model.NewPassword = txtNewPwd.Password;
            model.ConfirmPassword = txtConfirmPwd.Password;
        }
    }
}
