/*
 * Hosts a TipBaseViewModel built by the caller: it first points the model's mainWin at this
 * window, then binds to it before the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    public partial class TipWin : BaseWindow
    {
        public TipWin(TipBaseViewModel model)
        {
            model.mainWin = this;
            this.DataContext = model;
            InitializeComponent();
        }
      
    }
}
