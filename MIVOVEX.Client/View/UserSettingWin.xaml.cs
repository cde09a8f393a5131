/*
 * Hosts the user settings window: once the XAML exists, a view model that receives this window
 * becomes the DataContext.
 */
using System.CodeDom.Compiler;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Input;

namespace MIVOVEX.Client.View
{
    public partial class UserSettingWin : BaseWindow
    {
        private MIVOVEX.Client.ViewModel.UserSettingWinViewModel model = null;

        public UserSettingWin()
        {
            InitializeComponent();

            model = new MIVOVEX.Client.ViewModel.UserSettingWinViewModel(this);

            DataContext = model;
        }


        /// <summary>
        /// Pressing the left button lets the user drag the window through the base class.
        /// </summary>
        private void UserSettingWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMoveWindow();
        }
    }
}
