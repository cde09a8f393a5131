/*
 * Shows the guide page for the Extend role inside the guide window. Once loaded, it opens a
 * StartMIVOVEX prompt keyed with the ExtPrintGuide token. Messages sent under that same token
 * reveal the guide tip.
 */
using MIVOVEX.Client.ViewModel.Guide;
using MIVOVEX.Common;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// ExtPrinterViewGuide.xaml 的交互逻辑
    /// </summary>
    public partial class ExtPrinterViewGuide : UserControl
    {
        /// <summary>
        /// Kept so the Loaded handler can make the start prompt's owner this control's window, not
        /// the control.
        /// </summary>
        private readonly Window owner;

        private ExtPrinterViewGuideViewModel model = null;

        public ExtPrinterViewGuide(Window owner)
        {
            InitializeComponent();
            model = new ExtPrinterViewGuideViewModel(owner);
            this.DataContext = model;
            InitMessager();
            this.owner = owner;
        }

        private void InitMessager()
        {
            // The same ConstField.ExtPrintGuide token is passed to StartMIVOVEX on load, which
            // ties that prompt to this handler.
            MessageManager.InitMessage(this, ConstField.ExtPrintGuide, HandleMainGuideMessage);
        }

        private void HandleMainGuideMessage(MessageEntity message)
        {
            ExtPrinterViewGuideViewModel editModel = this.DataContext as ExtPrinterViewGuideViewModel;
            // Only WxPrintSetEnd has an effect here; any other message type under this token is
            // ignored.
            switch (message.messageType)
            {
                case MessageType.WxPrintSetEnd:
                    editModel.GuideTipVisi = Visibility.Visible;
                    break;
            }
        }

        private void ExtPrinterGuide_Loaded(object sender, RoutedEventArgs e)
        {
            // The final true is passed to the view model as isStart.
            StartMIVOVEX start = new StartMIVOVEX(owner, "【新手指引】可以帮您快速熟悉云打印！", "进入【新手指引】", ConstField.ExtPrintGuide, true);
            start.Show();
        }
    }
}
