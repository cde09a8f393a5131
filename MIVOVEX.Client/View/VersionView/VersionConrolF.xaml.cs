/*
 * Shows the version number and description taken from the update info it is given.
 */
using MIVOVEX.Client.Helper.VersionBase;
using System.Windows.Controls;

namespace MIVOVEX.Client.View.VersionView
{
    /// <summary>
    /// VersionConrolF.xaml 的交互逻辑
    /// </summary>
    public partial class VersionConrolF : UserControl
    {
        public VersionConrolF(SoftUpdateInfo SoftUpdateInfo)
        {
            InitializeComponent();
            // AppVersion and Desc are read directly, so SoftUpdateInfo must not be null.
            txtAppVersion.Text = SoftUpdateInfo.AppVersion.ToString();
            txtDes.Text = SoftUpdateInfo.Desc;
        }
    }
}
