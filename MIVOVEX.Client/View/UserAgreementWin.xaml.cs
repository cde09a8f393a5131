/*
 * Hosts the user agreement window: after the XAML is built, a view model is created with this
 * window and set as DataContext.
 */
using System.CodeDom.Compiler;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;

namespace MIVOVEX.Client.View
{
    public partial class UserAgreementWin : BaseWindow
    {
        private MIVOVEX.Client.ViewModel.UserAgreementWinViewModel model = null;

        public UserAgreementWin()
        {
            InitializeComponent();
            model = new MIVOVEX.Client.ViewModel.UserAgreementWinViewModel(this);
            DataContext = model;
        }

        /// <summary>
        /// Pressing the left button lets the user drag the window through the base class.
        /// </summary>
        private void UserAgreementWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMoveWindow();
        }
    }
}
