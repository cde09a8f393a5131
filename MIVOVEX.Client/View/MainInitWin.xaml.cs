/*
 * This window has no handlers of its own: it builds its controls, then creates a
 * MainInitWinViewModel that is given this window, and binds to that model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MIVOVEX.Client.ViewModel;
using Microsoft.Win32;
using MIVOVEX.BLL;

namespace MIVOVEX.Client.View
{
    public partial class MainInitWin : BaseWindow
    {
        MainInitWinViewModel model = null;
        public MainInitWin()
        {
            InitializeComponent();
            model = new MainInitWinViewModel(this);
           
          this.DataContext = model;
        }
    }
}
