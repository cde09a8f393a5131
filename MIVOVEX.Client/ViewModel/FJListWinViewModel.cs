/*
 * Backs the window that lists a printer's extension (分机) requests. On construction it fetches the
 * list for the given upid through PrinterBiz and maps each response into a
 * HostExtendPrinterEntity, whose three visibility flags show pending, accepted or refused. The
 * audit and delete commands receive an item Id, look the entity up in the current collection and
 * ask the user to confirm through TipWinHelper. They then call the server and reload the whole
 * list on success. Each server call runs on a Task but is waited on synchronously through Result,
 * and the close command runs the caller's callback and then closes the window.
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
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 分机列表数据绑定类
    /// </summary>
    public class FJListWinViewModel : BaseViewModel
    {
        #region field

        /// <summary>
        /// Number of entries in the last successfully loaded list; it is set only after every item
        /// has been added.
        /// </summary>
        private int extPrinterCount;
        private HostExtendPrinterEntity selectedHostExtendPrinter; //选中的分机信息
        private ObservableCollection<HostExtendPrinterEntity> hostExtendPrinterCollection;
        /// <summary>
        /// Set once in the constructor and passed to every list query.
        /// </summary>
        private string upId = null;
        private PrinterBiz pBiz = null;
        /// <summary>
        /// Supplied by the opener and may be null, in which case closing only closes the window.
        /// </summary>
        private Action callBack = null;
        #endregion

        #region Properties

        public int ExtPrinterCount
        {
            get { return extPrinterCount; }
            set { extPrinterCount = value; RaisePropertyChanged("ExtPrinterCount"); }
        }

        /// <summary>
        /// 提供给页面的选中的ExtendPrinter信息
        /// </summary>
        public HostExtendPrinterEntity SelectedHostExtendPrinter
        {
            get { return selectedHostExtendPrinter; }
            set { selectedHostExtendPrinter = value; RaisePropertyChanged("SelectedHostExtendPrinter"); }
        }

        /// <summary>
        /// 存储ExtendPrinter的集合
        /// </summary>
        public ObservableCollection<HostExtendPrinterEntity> HostExtendPrinterCollection
        {
            get { return hostExtendPrinterCollection; }
            set { hostExtendPrinterCollection = value; RaisePropertyChanged("HostExtendPrinterCollection"); }
        }

        /// <summary>
        /// 审核分机命令
        /// </summary>
        public RelayCommand<object> AuditExtPrinterCommand { get; set; }

        /// <summary>
        /// 移除分机命令
        /// </summary>
        public RelayCommand<object> DeleteExtPrinterCommand { get; set; }

        /// <summary>
        /// 关闭分机列表窗口命令
        /// </summary>
        public RelayCommand CloseFJListWinCommand { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// 分机申请列表窗口数据绑定
        /// </summary>
        /// <param name="win">当前窗口对象</param>
        public FJListWinViewModel(Window win,string upid, Action callback)
            :base(win)
        {
            // upId and callBack are stored first because InitBaseInfo loads the list straight
            // away, and that load queries by upId.
            this.upId = upid;
            this.callBack = callback;
            InitBaseInfo();
            RegisterCommand();
        }

        private void InitBaseInfo()
        {
            // The biz object must exist before LoadExtendPrinter runs, and the same instance is
            // reused by the audit and delete calls.
            pBiz = new PrinterBiz();
            LoadExtendPrinter();
        }

        private void RegisterCommand()
        {
            // The callback runs before CloseWindow, so the opener's code has finished by the time
            // the window closes.
            CloseFJListWinCommand = new RelayCommand(() =>
            {
                if (this.callBack != null)
                {
                    this.callBack();
                }
                CloseWindow();
            });
            // The command parameter is the entry's Id, and a null parameter is ignored. The Id is
            // compared through ToString, and if several entries share it the first one is used.
            AuditExtPrinterCommand = new RelayCommand<object>((arg) =>
            {
                if (arg == null)
                {
                    return;
                }
                //根据ID获取HostExtendPrinterEntity实体，传递给确认提醒窗口显示。
                HostExtendPrinterEntity extEntity = HostExtendPrinterCollection.Where(m => m.Id == arg.ToString()).FirstOrDefault();
                if (extEntity == null)
                {
                    Logger.Error("审核出错，获取分机实体失败。");
                    TipWinHelper.ConfirmWin("提示", "审核出错。");
                    return;
                }
                // Neither button audits immediately; the chosen lambda sends the decision, and a
                // successful audit reloads the list so the entry's state markers change.
                TipWinHelper.CustomerWin("分机审核",string.Format("【{0}】申请使用您的打印机？", extEntity.UserName),"同意",true,"拒绝",true,true,
                    () =>
                    {
                        AuditExtPrinter(arg.ToString(), true);
                    }, () =>
                    {
                        AuditExtPrinter(arg.ToString(), false);
                    });
            });
            DeleteExtPrinterCommand = new RelayCommand<object>((arg) =>
            {
                if (arg == null)
                {
                    return;
                }
                HostExtendPrinterEntity extEntity = HostExtendPrinterCollection.Where(m => m.Id == arg.ToString()).FirstOrDefault();
                if (extEntity == null)
                {
                    Logger.Error("移除出错，获取分机实体失败。");
                    TipWinHelper.ConfirmWin("提示", "移除出错。");
                    return;
                }
                string msg = string.Format("确定将【{0}】移除本打印机的分机列表？", extEntity.UserName);
                // Only a confirm action is given; with null as the cancel action, dismissing the
                // prompt sends nothing to the server.
                TipWinHelper.TipWin("分机移除", msg, true, () =>
                 {
                     DeleteExtPrinter(arg.ToString());
                 },null);
            });
        }

        private void LoadExtendPrinter()
        {
            // The query runs on a worker thread, but reading task.Result blocks this thread until
            // it returns, so the collection is built synchronously.
            Task<ApiResult<List<PriExtendRespParam>>> task = Task<ApiResult<List<PriExtendRespParam>>>.Factory.StartNew(() =>
            {
                return pBiz.QueryPriExtendList(this.upId);
            });
            ApiResult<List<PriExtendRespParam>> result = task.Result;
            // On any code other than 200 the method returns before the collection is replaced, so
            // the previously loaded list and count stay as they were.
            if (result.Code != 200)
            {
                Logger.Error("获取打印分机列表出错:" + result.Msg);
                TipWinHelper.ConfirmWin("提示", result.Msg);
                return;
            }
            HostExtendPrinterEntity hostExtEntity = null;
            // A new collection is assigned instead of clearing the old one, so the setter raises a
            // change notification and bindings pick up the fresh list.
            this.HostExtendPrinterCollection = new ObservableCollection<HostExtendPrinterEntity>();
            foreach (PriExtendRespParam extParam in result.Data)
            {
                hostExtEntity = new HostExtendPrinterEntity();
                hostExtEntity.Id = extParam.id;
                hostExtEntity.UPId = extParam.upid;
                hostExtEntity.UserId = extParam.userid;
                hostExtEntity.UserName = extParam.username;
                hostExtEntity.PrinterRemake = extParam.printerremake;
                hostExtEntity.CreatorId = extParam.creatorid;
                hostExtEntity.CreatedTime = extParam.createdtime;
                // Maps the numeric state to one visible marker: 0 shows the audit buttons, 1 shows
                // the accepted marker and 2 shows the refused marker. Any other value sets none of
                // the three flags, which leaves whatever defaults the entity has.
                if (extParam.state == 0)  //等待审核
                {
                    hostExtEntity.AuditVisi = Visibility.Visible;
                    hostExtEntity.HasInVisi = Visibility.Collapsed;
                    hostExtEntity.RefuseVisi = Visibility.Collapsed;
                }
                else if (extParam.state == 1)  //已接入
                {
                    hostExtEntity.AuditVisi = Visibility.Collapsed;
                    hostExtEntity.HasInVisi = Visibility.Visible;
                    hostExtEntity.RefuseVisi = Visibility.Collapsed;
                }
                else if (extParam.state == 2)  //拒绝
                {
                    hostExtEntity.AuditVisi = Visibility.Collapsed;
                    hostExtEntity.HasInVisi = Visibility.Collapsed;
                    hostExtEntity.RefuseVisi = Visibility.Visible;
                }
                HostExtendPrinterCollection.Add(hostExtEntity);
            }
            ExtPrinterCount = this.HostExtendPrinterCollection.Count;
        }


        /// <summary>
        /// Sends the accept or refuse decision for one entry. Only the response code is checked
        /// here, and on 200 the whole list is reloaded from the server instead of updating the
        /// single entry locally.
        /// </summary>
        private void AuditExtPrinter(string id, bool isPass)
        {
            Task<ApiResult<bool>> task = Task<ApiResult<bool>>.Factory.StartNew(() =>
            {
                return pBiz.AuditJionRequest(id, isPass);
            });
            ApiResult<bool> auditResult = task.Result;
            if (auditResult.Code != 200)
            {
                Logger.Error("审核分机出错。" + auditResult.Msg);
                TipWinHelper.ConfirmWin("提示", auditResult.Msg);
                return;
            }
            LoadExtendPrinter();
        }

        private void DeleteExtPrinter(string id)
        {
            Task<ApiResult<bool>> task = Task<ApiResult<bool>>.Factory.StartNew(() =>
            {
                return pBiz.DeleteJionRequest(id);
            });
            ApiResult<bool> deleteResult = task.Result;
            // Deletion counts as failed if the code is not 200 or the returned flag is false; in
            // either case Msg is shown and the list is left unchanged.
            if (deleteResult.Code != 200|| !deleteResult.Data)
            {
                Logger.Error("删除分机出错。" + deleteResult.Msg);
                TipWinHelper.ConfirmWin("提示", deleteResult.Msg);
                return;
            }
          
            LoadExtendPrinter();
        }
        #endregion
    }
}
