/*
 * Creates the start prompt with the given owner and passes the message text, button text, message
 * token and start flag to its view model.
 */
using MIVOVEX.Client.ViewModel.Guide;
using System.Windows;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// StartMIVOVEX.xaml 的交互逻辑
    /// </summary>
    public partial class StartMIVOVEX : Window
    {
        public StartMIVOVEX(Window owner, string msg, string content, string msgToken, bool isStart)
        {
            InitializeComponent();
            Owner = owner;
            this.DataContext = new StartMIVOVEXViewModel(this, msg, content, msgToken, isStart);
        }
    }
}
