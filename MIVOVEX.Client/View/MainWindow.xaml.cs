/*
 * Hosts the signed-in client. The constructor binds a MainWindowViewModel, shows the welcome view
 * and registers for messages on the Main token. HandleMessage then resizes the window or swaps
 * mainContent for the host page, the extension page or the invalid-user notice. Host and extension
 * switches also rebuild the view model, so the bindings show fresh name and role data.
 */
using MIVOVEX.Client.Helper;
using MIVOVEX.Client.ViewModel;
using MIVOVEX.Common;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// 主窗口：先显示欢迎页，按主窗口消息（ConstField.Main）切换主机或分机页面
    /// </summary>
    public partial class MainWindow : Window
    {
        MainWindowViewModel model = null;
        public MainWindow()
        {
            InitializeComponent();
            // AppDataCache.UserInfo is set by the login before this window is created.
            model = new MainWindowViewModel(this);
            this.DataContext = model;
            mainContent.Content = new MainWelcomeView();
            // Only messages sent with the Main token reach HandleMessage; messages sent without a
            // token are not delivered here.
            MessageManager.InitMessage(this, ConstField.Main, HandleMessage);
            //登录成功后启动后台打印服务（每个主窗口只启动一次）
            SocketHelper.InitSocketCall();
        }

        private void HandleMessage(MessageEntity message)
        {
            switch (message.messageType)
            {
                case MessageType.ChangeWinSize:
                    //打印机页面比欢迎页大
                    this.Width = 1000;
                    this.Height = 680;
                    break;
                case MessageType.HostView:
                    mainContent.Content = new MainPrinterView();
                    //角色可能刚设置过，重新显示名字和角色
                    this.DataContext = model = new MainWindowViewModel(this);
                    break;
                case MessageType.ExtView:
                    mainContent.Content = new ExtPrinterView();
                    this.DataContext = model = new MainWindowViewModel(this);
                    break;
                case MessageType.ShowInvalidPage:
                    // Replaces the whole page with a centred text notice and leaves the view model
                    // unchanged.
                    mainContent.Content = new TextBlock() { Text = "无效用户，请联系客服。", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                    break;
            }
        }
    }
}
