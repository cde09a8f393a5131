/*
 * Creates the main printer control's view model, passing the control itself, and binds it as
 * DataContext before loading the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MIVOVEX.Client.ViewModel;
using MIVOVEX.Common;

namespace MIVOVEX.Client.View
{
    public partial class MainPrinterView : UserControl
    {
       MainPrinterViewModel model = null;
        public MainPrinterView()
        {   
            model = new MainPrinterViewModel(this);
            this.DataContext = model;
            InitializeComponent();
        }
    }
}
