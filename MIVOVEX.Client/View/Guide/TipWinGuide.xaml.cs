using MIVOVEX.Client.ViewModel;
using System.Windows;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// TipWinGuide.xaml 的交互逻辑
    /// </summary>
    public partial class TipWinGuide : Window
    {
        /// <summary>
        /// Wraps a view model the caller has already built and links it back to this window through
        /// mainWin before binding.
        /// </summary>
        public TipWinGuide(TipWinGuideViewModel model, Window owner)
        {
            InitializeComponent();
            Owner = owner;
            model.mainWin = this;
            this.DataContext = model;
        }
    }
}
