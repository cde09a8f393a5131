/*
 * A draggable window bound to a PrintRecordWinViewModel made from upid and the isHost flag.
 */
using System.Windows;
using System.Windows.Input;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// 打印记录界面
    /// </summary>
    public partial class PrintRecordWin : BaseWindow
    {
        PrintRecordWinViewModel model=null;
        public PrintRecordWin(string upid,bool isHost)
        {
           
            model = new PrintRecordWinViewModel(this, upid, isHost);
            
            // The model is registered as the resource "printModel" before InitializeComponent, so
            // markup that refers to that key can resolve it while the XAML loads.
            this.Resources.Add("printModel", model);
            this.DataContext = model;
            
            InitializeComponent();
        }

        private void PrintRecordWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMoveWindow();
        }

      
    }
}
