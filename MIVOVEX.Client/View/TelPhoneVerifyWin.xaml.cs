/*
 * A draggable window bound to a TelPhoneVerifyWinViewModel, which is created after
 * InitializeComponent and given a reference to this window.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    public partial class TelPhoneVerifyWin : BaseWindow
    {
        TelPhoneVerifyWinViewModel model=null;
        public TelPhoneVerifyWin()
        {
            InitializeComponent();
            model = new TelPhoneVerifyWinViewModel(this);
            this.DataContext = model;
        }
        /// <summary>
        /// A left-button press hands off to BaseWindow's DragMoveWindow helper.
        /// </summary>
        private void TelPhoneVerifyWin_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMoveWindow();
        }
    }
}
