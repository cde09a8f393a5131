/*
 * Forgot-password dialog. It builds its view model, which holds the window, after
 * InitializeComponent and then binds it.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// ForgetPwdWin.xaml 的交互逻辑
    /// </summary>
    public partial class ForgetPwdWin : BaseWindow
    {
        private ForgetPwdWinViewModel model = null;

        public ForgetPwdWin()
        {
            this.InitializeComponent();
            model = new ForgetPwdWinViewModel(this);
            this.DataContext = model;
        }
    }
}
