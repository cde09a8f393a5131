/*
 * Dialog for resetting the password of the account whose id is passed in. The id and the window go
 * to the view model, which is bound before InitializeComponent.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// ResetPwdWin.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPwdWin : BaseWindow
    {
        private ResetPwdWinViewModel model = null;
        public ResetPwdWin(string accid)
        {
            model = new ResetPwdWinViewModel(this, accid);
            this.DataContext = model;
            this.InitializeComponent();
        }

        private void Pwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Both boxes share this handler and both are copied each time, so the view model holds
            // the latest pair.
            model.NewPassword = txtNewPwd.Password;
            model.ConfirmPassword = txtConfirmPwd.Password;
        }
    }
}
