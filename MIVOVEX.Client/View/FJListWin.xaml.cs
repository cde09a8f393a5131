/*
 * A draggable window bound to an FJListWinViewModel, which receives the window, the upid and the
 * callback the opener supplies.
 */
using System.Windows;
using System.Windows.Input;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// FJListWin.xaml 的交互逻辑
    /// </summary>
    public partial class FJListWin:BaseWindow
    {
        public FJListWin(string upid, System.Action callback)
        {
            InitializeComponent();


            model = new FJListWinViewModel(this, upid, callback);
          
            this.DataContext = model;
        }
        FJListWinViewModel model = null;
     
        /// <summary>
        /// A left-button press hands off to BaseWindow's DragMoveWindow helper.
        /// </summary>
        private void FJListWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMoveWindow();
        }
   

    }
}
