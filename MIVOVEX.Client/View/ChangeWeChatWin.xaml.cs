/*
 * Dialog for changing the WeChat binding. It creates a view model with a reference to the window
 * and sets it as the DataContext before the XAML loads.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// ChangeWeChatWin.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeWeChatWin : BaseWindow
    {
        private ChangeWeChatWinViewModel model = null;
        public ChangeWeChatWin()
        {
            model = new ChangeWeChatWinViewModel(this);
            this.DataContext = model;
            this.InitializeComponent();
        }
    }
}
