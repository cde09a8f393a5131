/*
 * Backs the welcome screen: it shows the app version and offers a start command. The command reads
 * the cached user role and sends a message to the ConstField.Main recipient telling the main
 * window which view to show. For a host it then opens the printer-init dialog.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Client.Helper;
using MIVOVEX.BLL;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Entity.RequestParam;

namespace MIVOVEX.Client.ViewModel
{
    public class MainWelcomeViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        private String mivoVexVersion;
        public String MIVOVEXVersion
        {
            get { return mivoVexVersion; }
            set { mivoVexVersion = value; RaisePropertyChanged("MIVOVEXVersion"); }
        }

        public RelayCommand StartUseCommand { get; private set; }

        public MainWelcomeViewModel()
        {
            MIVOVEXVersion = AppDataCache.Version;
            RegisterCommand();
        }
        private void RegisterCommand()
        {
            StartUseCommand = new RelayCommand(() =>
            {
                // Needs AppDataCache.UserInfo to be set when the command runs; a null user throws
                // here.
                switch (AppDataCache.UserInfo.userrole)
                {
                    case UserRole.Host://主机.
                        MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.HostView }, ConstField.Main);//通知主机初始化打印机之后主界面显示首页
                        // The host-view message goes out before this modal dialog opens, so the
                        // main window switches while the init window is still showing.
                        var win = new MainInitWin();
                        win.ShowDialog();
                        break;
                    case UserRole.Extend://分机.
                        MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ExtView }, ConstField.Main);//通知分机初始化打印机之后主界面显示首页
                        break;
                    case UserRole.Init://无效.
                        MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.ShowInvalidPage }, ConstField.Main);//通知无效用户
                        break;
                    // Any other role sends nothing and the welcome screen stays as it is.
                    default:
                        break;
                }
            });
        }

    }
}
