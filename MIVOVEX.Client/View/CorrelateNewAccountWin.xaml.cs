/*
 * Code-behind for a draggable window whose controls bind to a CorrelateNewAccountWinViewModel,
 * which is created after InitializeComponent and given a reference to this window.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    public partial class CorrelateNewAccountWin : BaseWindow
    {
        CorrelateNewAccountWinViewModel model=null;
        public CorrelateNewAccountWin()
        {
            InitializeComponent();
            model = new CorrelateNewAccountWinViewModel(this);
             this.DataContext = model;
        }
        /// <summary>
        /// A left-button press hands off to BaseWindow's DragMoveWindow helper.
        /// </summary>
        private void CorrelateNewAccountWin_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMoveWindow();
        }
    }
}
