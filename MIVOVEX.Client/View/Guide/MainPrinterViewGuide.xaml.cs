/*
 * Shows the guide page for the Host role inside the guide window. When loaded, it opens a
 * StartMIVOVEX prompt keyed with the MainPrintGuide token. A message under that token then makes
 * the guide tip visible.
 */
using MIVOVEX.Client.ViewModel.Guide;
using MIVOVEX.Common;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// MainPrinterViewGuide.xaml 的交互逻辑
    /// </summary>
    public partial class MainPrinterViewGuide : UserControl
    {
        /// <summary>
        /// Stored for the Loaded handler, which parents the start prompt to the window.
        /// </summary>
        private readonly Window owner;

        private MainPrinterViewGuideViewModel model = null;

        public MainPrinterViewGuide(Window owner)
        {
            InitializeComponent();
            model = new MainPrinterViewGuideViewModel(owner);
            this.DataContext = model;
            InitMessager();
            this.owner = owner;
        }

        private void InitMessager()
        {
            // The token matches the one StartMIVOVEX gets in the Loaded handler.
            MessageManager.InitMessage(this, ConstField.MainPrintGuide, HandleMainGuideMessage);
        }

        private void HandleMainGuideMessage(MessageEntity message)
        {
            MainPrinterViewGuideViewModel editModel = this.DataContext as MainPrinterViewGuideViewModel;
            // Unlike the Extend page, StartGuide as well as WxPrintSetEnd shows the tip. Both
            // cases fall through to the same assignment.
            switch (message.messageType)
            {
                case MessageType.WxPrintSetEnd:
                case MessageType.StartGuide:
                    editModel.GuideTipVisi = Visibility.Visible;
                    break;
            }
        }

        private void MainPrinterGuide_Loaded(object sender, RoutedEventArgs e)
        {
            // The final argument sets isStart to true.
            StartMIVOVEX start = new StartMIVOVEX(owner, "【新手指引】可以帮您快速熟悉云打印！", "进入【新手指引】", ConstField.MainPrintGuide, true);
            start.Show();
        }
    }
}
