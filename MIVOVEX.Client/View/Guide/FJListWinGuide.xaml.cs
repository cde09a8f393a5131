/*
 * Creates the guide window for the list view and sets its owner. Its view model receives the
 * window itself.
 */
using MIVOVEX.Client.ViewModel.Guide;
using System.Windows;
using System.Windows.Input;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// FJListWinGuide.xaml 的交互逻辑
    /// </summary>
    public partial class FJListWinGuide : Window
    {
        private FJListWinGuideViewModel model = null;

        public FJListWinGuide(Window owner)
        {
            // Owner is set here before InitializeComponent, unlike the other guide windows.
            Owner = owner;
            InitializeComponent();
            model = new FJListWinGuideViewModel(this);
            this.DataContext = model;
        }

        private void FJListWinGuide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
