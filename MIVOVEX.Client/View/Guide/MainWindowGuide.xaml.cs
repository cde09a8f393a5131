/*
 * Hosts the first-run guide in its own window and picks a page by the user's role when it loads.
 * It reacts to messages under the MainGuide token. ShadowGrid hides the shadow overlay and allows
 * the window to be dragged. CompleteGuide and SkipShowMain both end the guide by marking it
 * complete, showing the main window and closing this one. Skipping is also written to the
 * operation log.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Client.ViewModel.Guide;
using MIVOVEX.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace MIVOVEX.Client.View.Guide
{
    /// <summary>
    /// MainWindowGuide.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowGuide : Window
    {
        /// <summary>
        /// Stays false until a ShadowGrid message arrives, so the window cannot be dragged while
        /// the overlay covers it.
        /// </summary>
        private bool canMove = false;
        /// <summary>
        /// Must be non-null when the guide ends, or ShowMainWindow throws.
        /// </summary>
        private readonly MainWindow mainWindow = null;
        private MainWindowGuideViewModel model = null;

        public MainWindowGuide(MainWindow mainWin)
        {
            InitializeComponent();
            model = new MainWindowGuideViewModel();
            this.DataContext = model;
            InitAppCanvas.Init(mainCanvas);
            InitMessager();
            mainWindow = mainWin;
        }

        private void InitMessager()
        {
            MessageManager.InitMessage(this, ConstField.MainGuide, HandleMainGuideMessage);
        }

        private void HandleMainGuideMessage(MessageEntity message)
        {
            // The field is refreshed from DataContext on each message, so later changes to
            // DataContext are picked up.
            model = this.DataContext as MainWindowGuideViewModel;
            switch (message.messageType)
            {
                case MessageType.ShadowGrid:
                    model.ShadowGridVisi = Visibility.Collapsed;
                    canMove = true;
                    break;

                case MessageType.CompleteGuide:
                    ShowMainWindow();
                    Logger.Info("完成新手指引");
                    break;

                case MessageType.SkipShowMain:
                    OpenBiz.WriteOLog("跳过新手指引");
                    Logger.Info("跳过新手指引");
                    ShowMainWindow();
                    break;
            }
        }

        private void mainWindowGuide_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (canMove)
                {
                    // WPF's DragMove throws InvalidOperationException unless the left button is
                    // pressed. The empty catch discards that exception.
                    this.DragMove();
                }
            }
            catch
            {
            }
        }

        private void mainWindowGuide_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs AppDataCache.UserInfo set before Loaded. Roles other than Host and Extend
            // get no guide page and no start window.
            switch (AppDataCache.UserInfo.userrole)
            {
                case MIVOVEX.Entity.Enum.UserRole.Host:
                    mainContent.Content = new MainPrinterViewGuide(this);
                    break;

                case MIVOVEX.Entity.Enum.UserRole.Extend:
                    mainContent.Content = new ExtPrinterViewGuide(this);
                    break;
            }
        }

        private void ShowMainWindow()
        {
            // A null main window stops the hand-off before the guide is marked complete.
            if (mainWindow == null)
            {
                throw new Exception("发生系统错误！");
            }
            //完成新手指引
            GuideHelper.Instance.GuideComplete();
            // The guide is hidden before the main window is shown and closed only afterwards.
            this.Hide();
            mainWindow.Show();
            this.Close();
        }
    }
}
