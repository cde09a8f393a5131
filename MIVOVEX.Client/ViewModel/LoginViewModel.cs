/*
 * Drives the login window's bindings. It keeps the agreement checkbox state, which starts checked,
 * and a loading-panel visibility, which starts collapsed. Its three commands close the window,
 * open the user agreement modally, and broadcast the checkbox state whenever it changes.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 登录窗口绑定视图处理
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        #region field

        /// <summary>
        /// Bound to the agreement checkbox; it is true from construction, so the first toggle sends
        /// false.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Set to Collapsed in the constructor; nothing else in this class changes it.
        /// </summary>
        private Visibility loadGridVisi;
        #endregion

        #region Properties
        /// <summary>
        /// 关闭登录窗口命令
        /// </summary>
        public RelayCommand CloseLoginWinCommand { get; private set; }
        /// <summary>
        /// 查看用户协议命令
        /// </summary>
        public RelayCommand CheckAgreementCommand { get; private set; }
        /// <summary>
        /// 同意协议状态变更命令
        /// </summary>
        public RelayCommand AgreementCommand { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        public Visibility LoadGridVisi
        {
            get { return loadGridVisi; }
            set { loadGridVisi = value; RaisePropertyChanged("LoadGridVisi"); }
        }
        #endregion

        #region Methods
        private Window loginWin = null;//当前窗口

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="win"></param>
        public LoginViewModel(Window win)
        {
            // This class derives from ViewModelBase directly rather than the window-aware base, so
            // it keeps its own window reference for closing.
            this.loginWin = win;
            this.IsChecked = true;
            RegisterCommand();
            LoadGridVisi = Visibility.Collapsed;
        }
        /// <summary>
        /// 注册命令
        /// </summary>
        private void RegisterCommand()
        {
            // Does nothing when the constructor was given a null window.
            CloseLoginWinCommand = new RelayCommand(() =>
            {
                if (this.loginWin != null)
                {
                    this.loginWin.Close();
                }
            });
            CheckAgreementCommand = new RelayCommand(() =>
            {
                UserAgreementWin win = new UserAgreementWin();
                // ShowDialog blocks until the agreement window closes, which keeps the login
                // window inactive in the meantime.
                win.ShowDialog();
            });
            AgreementCommand = new RelayCommand(() =>
            {
                // Sends the current IsChecked value with no token as an Agreement message.
                // Whoever registered for that message decides what the change enables.
                MessageManager.SendMessage(new MessageEntity() { messageType = MessageType.Agreement, Message = IsChecked });
            });
        }

        #endregion
    }
}
