/*
 * Welcome control that loads its XAML first and only then creates its view model and sets it as
 * DataContext, so bindings pick it up afterwards.
 */
using MIVOVEX.Client.ViewModel;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// Interaction logic for MainWelcomeView.xaml
    /// </summary>
    public partial class MainWelcomeView : UserControl
    {
        MainWelcomeViewModel model = null;
        public MainWelcomeView()
        {
            this.InitializeComponent();
            model = new MainWelcomeViewModel();
            this.DataContext = model;
        }
    }
}
