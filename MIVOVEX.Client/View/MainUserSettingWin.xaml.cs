/*
 * Builds the controls, then binds them to a MainUserSettingWinViewModel that is given a reference
 * to this window.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    public partial class MainUserSettingWin : BaseWindow
    {
        MainUserSettingWinViewModel model=null;
        public MainUserSettingWin()
        {        
            InitializeComponent();
            model = new MainUserSettingWinViewModel(this);
            this.DataContext = model;
        }
    }
}
