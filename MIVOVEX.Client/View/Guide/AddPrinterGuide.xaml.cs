/*
 * Creates the add-printer guide window under a given owner and binds it to a view model that
 * receives this window.
 */
using MIVOVEX.Client.ViewModel.Guide;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// AddPrinterGuide.xaml 的交互逻辑
    /// </summary>
    public partial class AddPrinterGuide : Window
    {
        public AddPrinterGuide(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            // The view model gets the window itself, not only data.
            this.DataContext = new AddPrinterGuideViewModel(this);
        }
    }
}
