/*
 * Creates the external printer control's view model and sets it as the DataContext before
 * InitializeComponent, so bindings built from the XAML already have their source.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// Interaction logic for ExtPrinterView.xaml
    /// </summary>
    public partial class ExtPrinterView : UserControl
    {
        ExtPrinterViewModel model = null;
        public ExtPrinterView()
        {

            model = new ExtPrinterViewModel();
            this.DataContext = model;
            InitializeComponent();
        }

       
    }
}
