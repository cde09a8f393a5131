/*
 * Dialog for setting a new password. The view model gets the window and is bound before
 * InitializeComponent. The new and confirm password boxes are copied into it by code.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// ModifyPwdWin.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyPwdWin : BaseWindow
    {
        ModifyPwdWinViewModel model = null;
        public ModifyPwdWin()
        {
            model = new ModifyPwdWinViewModel(this);
            this.DataContext = model;
            this.InitializeComponent();
        }

        private void Pwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Both values are copied whichever box changed, so a comparison in the view model
            // always sees both current entries.
            model.NewPassword = txtNewPwd.Password;
            model.ConfirmPassword = txtConfirmPwd.Password;
        }
    }
}
