/*
 * Login control that creates its own view model, gives it a back reference to the view and binds
 * to it. The PasswordBox is not data-bound, so its value is copied into the view model in code. On
 * load, focus goes to the password box if an account is prefilled, and to the account box if not.
 * isAgree exposes the view model's agreement flag for the interface.
 */
using MIVOVEX.Common.Interface;
using System.Windows;
using System.Windows.Controls;
using MIVOVEX.Client.ViewModel;
using System.Security;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// AccountLoginView.xaml 的交互逻辑
    /// </summary>  
    public partial class AccountLoginView : UserControl, IArgeement
    {
        private AccountLoginViewModel model = null;
        public AccountLoginView()
        {
            this.InitializeComponent();
            model = new AccountLoginViewModel();
            model.view = this;
            this.DataContext = model;
            // The remembered password is shown in the box; the box's changes go back to the view model.
            txtPwd.Password = model.Password ?? string.Empty;
        }

        private void txtPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Runs on every keystroke, so the view model always holds the box's current text.
            model.Password = txtPwd.Password;
        }
        public bool isAgree
        {
            get
            {
                // Reads DataContext on each access, so it follows whatever view model is bound at
                // the time of the call.
                model = this.DataContext as AccountLoginViewModel;
                return model.IsAgree;
            }
            set
            {
                model = this.DataContext as AccountLoginViewModel;
                model.IsAgree = value;
            }
        }
        private void AccountLoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // For example, a prefilled account "abc" gives 3, so the password is selected and
            // typing replaces it.
            int index = txtAccount.Text.Length;
            if (index > 0)
            {
                txtPwd.SelectAll();
                txtPwd.Focus();
            }
            else
            {
                // In this branch the account box is empty, so index is 0.
                txtAccount.SelectionStart = index;
                txtAccount.Focus();
            }
        }
    }
}
