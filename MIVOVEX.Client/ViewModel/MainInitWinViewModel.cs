/*
 * Backs the first-run window where the user picks a role, host (ZJ) or extension (FJ). Each role
 * has a selected/unselected visibility pair, and SelectRole toggles them so that at most one role
 * is selected at a time. Confirming with a role chosen sends it to the server through MainBiz,
 * stores the returned account and user info in AppDataCache, closes this window and sends
 * ConstField.Main messages to resize and show the host or extension view. Closing without
 * confirming sends only the resize message.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MIVOVEX.Client.ViewModel
{
    public class MainInitWinViewModel:BaseViewModel
    {
        #region field
        /// <summary>
        /// Within each role the two flags are always opposite: when selected is Visible, unselected
        /// is Collapsed.
        /// </summary>
        private Visibility zJSelectedVisi;  //主机选中状态显示
        private Visibility zJUnselectedVisi; //主机未选控制显示
        private Visibility fJSelectedVisi;  //分机选中状态显示
        private Visibility fJUnselectedVisi; //分机未选控制显示
        #endregion

        #region Properties

        public Visibility ZJSelectedVisi
        {
            get { return zJSelectedVisi; }
            set { zJSelectedVisi = value; RaisePropertyChanged("ZJSelectedVisi"); }
        }

        public Visibility ZJUnselectedVisi
        {
            get { return zJUnselectedVisi; }
            set { zJUnselectedVisi = value; RaisePropertyChanged("ZJUnselectedVisi"); }
        }

        public Visibility FJSelectedVisi
        {
            get { return fJSelectedVisi; }
            set { fJSelectedVisi = value; RaisePropertyChanged("FJSelectedVisi"); }
        }

        public Visibility FJUnselectedVisi
        {
            get { return fJUnselectedVisi; }
            set { fJUnselectedVisi = value; RaisePropertyChanged("FJUnselectedVisi"); }
        }
        /// <summary>
        /// 角色选中按钮
        /// </summary>
        public RelayCommand ConfirmSelectedRoleCommand { get; set; }

        public RelayCommand CloseInitWinCommand { get; set; }


        public RelayCommand<string> SelectRoleCommand { get; private set; }
        #endregion

        #region Methods
        public MainInitWinViewModel(Window win)
            :base(win)
        {
            InitBaseInfo();
            RegisterCommand();
        }

        /// <summary>
        /// This is the starting state, with neither role selected, so ConfirmSelectedRoleCommand
        /// does nothing until one is chosen. SelectRole also falls back to it for an unknown
        /// argument.
        /// </summary>
        private void InitBaseInfo()
        {
            ZJSelectedVisi = Visibility.Collapsed;
            ZJUnselectedVisi = Visibility.Visible;
            FJSelectedVisi = Visibility.Collapsed;
            FJUnselectedVisi = Visibility.Visible;
        }

        private void RegisterCommand()
        {
            // The parameter names which card was clicked and in which state; SelectRole turns it
            // into the new flag values.
            SelectRoleCommand = new RelayCommand<string>((arg) =>
            {
                SelectRole(arg);
            });
            CloseInitWinCommand = new RelayCommand(() =>
            {
                //发消息通知主窗口改变大小，此窗口关闭退出
                MessageManager.SendMessage(new MessageEntity()
                {
                    messageType = MessageType.ChangeWinSize
                }, ConstField.Main);
                CloseWindow();
            });
            // Confirming with no role selected is silently ignored.
            ConfirmSelectedRoleCommand = new RelayCommand(() =>
            {
                if (this.ZJSelectedVisi == Visibility.Visible
                    || FJSelectedVisi == Visibility.Visible)
                {
                    //调用接口，设置角色
                    SetUserRole();
                }
            });
        }

        /// <summary>
        /// 设置用户角色及相关配置
        /// </summary>
        private void SetUserRole()
        {
            // isHost is derived from the flags instead of being passed in. The confirm command
            // calls this only when one selected flag is Visible, so isHost ends up true for host
            // and false for extension.
            bool isHost = false;
            if (ZJSelectedVisi == Visibility.Visible)
            {
                isHost = true;
            }
            else if (FJSelectedVisi == Visibility.Visible)
            {
                isHost = false;
            }
           
            MainBiz mainBiz = new MainBiz();
            try
            {
                // The call runs on a worker thread, but task.Result waits for it here. An
                // exception thrown inside the task surfaces from Result as an AggregateException
                // and is reported by the catch below.
                Task<object> task = Task<object>.Factory.StartNew(() =>
                {
                    return mainBiz.SetUserRole(isHost);
                });
                ApiResult<LoginRespParam> apiResult = task.Result as ApiResult<LoginRespParam>;
                // Only code 200 continues; any other code shows Msg and leaves this window open
                // with the selection intact.
                if(apiResult.Code != 200)
                {
                    TipWinHelper.ConfirmWin("错误",apiResult.Msg);
                    Logger.Error("设置角色发生异常："+ apiResult.Msg);
                    return;
                }
                // The cache is updated before InitWindowView, so it already holds the new account
                // and user data when the view messages are sent.
                AppDataCache.AccountInfo = CloneEntity.Clone(apiResult.Data.AccountInfo);
                AppDataCache.UserInfo = CloneEntity.Clone(apiResult.Data.UserInfo);

                InitWindowView(isHost);
            }
            catch(Exception ex)
            {
                TipWinHelper.ConfirmWin("错误", ex.Message);
                Logger.Error("设置角色发生异常。", ex);
            }
        }

        /// <summary>
        /// 设置角色成功后加载相应面板并改变大小
        /// </summary>
        /// <param name="isHost"></param>
        private void InitWindowView(bool isHost)
        {
            // This window closes first. Both branches then send ChangeWinSize before the view
            // message, and every message carries the ConstField.Main token.
            CloseWindow();
            if (isHost)//主机
            {
                MessageManager.SendMessage(new MessageEntity()
                {
                    messageType = MessageType.ChangeWinSize
                }, ConstField.Main);
                MessageManager.SendMessage(new MessageEntity()
                {
                    messageType = MessageType.HostView
                }, ConstField.Main);
            }
            else //分机
            {
                MessageManager.SendMessage(new MessageEntity()
                {
                    messageType = MessageType.ChangeWinSize
                }, ConstField.Main);
                MessageManager.SendMessage(new MessageEntity()
                {
                    messageType = MessageType.ExtView
                }, ConstField.Main);
            }
        }

        /// <summary>
        /// Arguments name the card's current state, so clicking acts as a toggle. Example: with
        /// nothing chosen, "zjUnselected" selects host, and clicking host again sends "zjSelected"
        /// and clears it. Then "fjUnselected" selects extension and forces host back to unselected.
        /// Every case leaves at most one role selected.
        /// </summary>
        private void SelectRole(string arg)
        {
            switch (arg)
            {
                case "zjSelected": //选择主机选中状态
                    ZJSelectedVisi = Visibility.Collapsed;
                    ZJUnselectedVisi = Visibility.Visible;
                    FJSelectedVisi = Visibility.Collapsed;
                    FJUnselectedVisi = Visibility.Visible;
                    break;
                case "zjUnselected": //选择主机未选中状态
                    ZJSelectedVisi = Visibility.Visible;
                    ZJUnselectedVisi = Visibility.Collapsed;
                    FJSelectedVisi = Visibility.Collapsed;
                    FJUnselectedVisi = Visibility.Visible;
                    break;
                case "fjSelected"://选择分机选中状态
                    ZJSelectedVisi = Visibility.Collapsed;
                    ZJUnselectedVisi = Visibility.Visible;
                    FJSelectedVisi = Visibility.Collapsed;
                    FJUnselectedVisi = Visibility.Visible;
                    break;
                case "fjUnselected":  //选择分机未选中状态
                    ZJSelectedVisi = Visibility.Collapsed;
                    ZJUnselectedVisi = Visibility.Visible;
                    FJSelectedVisi = Visibility.Visible;
                    FJUnselectedVisi = Visibility.Collapsed;
                    break;
                default:
                    InitBaseInfo();
                    break;
            }
        }

        /// <summary>
        /// ZJ不同角色的边框设置
        /// </summary>
        /// <param name="isHost"></param>
        /// <param name="isSelected"></param>
        private void SetZJBorderBG(bool isHost, bool isSelected)
        {
            // Picks the border element name and background image from the two flags; for example,
            // isHost false with isSelected true gives fjBorder and fj_xz.png. The element is
            // looked up by name in mainWin, and if none is found nothing changes. A failed cast or
            // image load is logged rather than thrown.
            string imagePath = string.Empty;
            string borderName = string.Empty;
            if (isHost) //主机
            {
                borderName = "zjBorder";
                if (isSelected)//选中
                {
                    imagePath = ".../.../.../Resources/Images/zj_xz.png";
                }
                else//未选中
                {
                    imagePath = ".../.../.../Resources/Images/zj.png";
                }
            }
            else //分机
            {
                borderName = "fjBorder";
                if (isSelected)//选中
                {
                    imagePath = ".../.../.../Resources/Images/fj_xz.png";
                }
                else//未选中
                {
                    imagePath = ".../.../.../Resources/Images/fj.png";
                }
            }
            object objBorder = mainWin.FindName(borderName);
            if (objBorder == null)
            {
                return;
            }
            //动态修改界面的背景信息
            try
            {
                Border border = (Border)objBorder;
                ImageBrush imBru = new ImageBrush();
                imBru.ImageSource = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute));
                border.Background = imBru;
            }
            catch (Exception ex)
            {
                Logger.Error("设置背景失败。", ex);
            }
        }
        
        #endregion
    }
}
