/*
 * View model for a window that edits a printer's display name, for either a host printer or an
 * extension printer. The constructor stores the two ids and the callback, creates the PrinterBiz,
 * and loads the current name before the commands exist. A non-blank upid selects the host printer
 * calls for both loading and saving; otherwise spid is used. Confirm saves the name, runs the
 * callback and closes the window, while Cancel only closes it.
 */
namespace MIVOVEX.Client.ViewModel
{
    using System;
    using System.Windows;
    using MIVOVEX.Client.Helper;
    using MIVOVEX.Common;
    using MIVOVEX.Entity.ResponseParam;
    using GalaSoft.MvvmLight.Command;
    using MIVOVEX.BLL;
    using System.Threading.Tasks;
    using MIVOVEX.Common.API;

    /// <summary>
    /// 修改名称窗口模型
    /// </summary>
    public class EditNameWinViewModel : BaseViewModel
    {
        #region 窗口绑定属性
        //打印机名称
        private string printerName;
        public string PrinterName
        {
            get
            {
                return printerName;
            }
            set
            {
                printerName = value;
                // Raising the notification lets the bound text box show the name that LoadPrinter
                // sets during construction.
                base.RaisePropertyChanged("PrinterName");
            }
        }
        //取消按钮绑定命令
        public RelayCommand CancelCommand { get; set; }
        //确认按钮绑定命令
        public RelayCommand ConfirmCommand { get; set; }
        #endregion

        /// <summary>
        /// These three values are set once in the constructor and are read again by both
        /// LoadPrinter and RemarkPrinterName.
        /// </summary>
        string upid = null;
        string spid = null;
        Action callback = null;
        PrinterBiz pBiz = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="win">传入窗口对象</param>
        public EditNameWinViewModel(Window win, string upid, string spid, Action callback)
            : base(win)
        {
            this.spid = spid;
            this.upid = upid;
            this.callback = callback;
            InitBaseInfo();
            RegisterCommand();
        }

        /// <summary>
        /// 初始化基础信息
        /// </summary>
        private void InitBaseInfo()
        {
            // pBiz must be assigned before LoadPrinter runs, because both query branches call
            // through it.
            pBiz = new PrinterBiz();
            LoadPrinter();
        }

        #region 加载数据
        /// <summary>
        /// 加载打印机数据
        /// </summary>
        private void LoadPrinter()
        {
            if (!string.IsNullOrWhiteSpace(upid))
            {
                // The query runs on a task, but reading Result blocks the constructing thread
                // until it returns, so the window opens with the name already loaded.
                Task<ApiResult<HostPriRespParam>> priTask = Task<ApiResult<HostPriRespParam>>.Factory.StartNew(() =>
                {
                    return pBiz.QueryHostPrinterInfo(upid);
                });
                var priResult = priTask.Result;
                // Any code other than 200 logs the message, shows it in a tip window and leaves
                // PrinterName unset.
                if (priResult.Code != 200)
                {
                    Logger.Error("获取主机打印机模型异常。" + priResult.Msg);
                    TipWinHelper.ConfirmWin("提示", priResult.Msg, true, null);
                    return;
                }
                // The remark wins when present; for example, a remark of only spaces falls back to
                // printername.
                PrinterName = string.IsNullOrWhiteSpace(priResult.Data.printerremake) ? priResult.Data.printername : priResult.Data.printerremake;
            }
            else {
                Task<ApiResult<ExtendPriRespParam>> priTask = Task<ApiResult<ExtendPriRespParam>>.Factory.StartNew(() =>
                {
                    return pBiz.QueryExtendPriterInfo(spid);
                });
                var priResult = priTask.Result;
                if (priResult.Code != 200)
                {
                    Logger.Error("获取分机打印机模型异常。" + priResult.Msg);
                    TipWinHelper.ConfirmWin("提示", priResult.Msg, true, null);
                    return;
                }
                PrinterName = string.IsNullOrWhiteSpace(priResult.Data.printerremake) ? priResult.Data.printername : priResult.Data.printerremake;
            }
        }

        #endregion

        #region 命令
        /// <summary>
        /// 注册按钮命令
        /// </summary>
        private void RegisterCommand()
        {
            CancelCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });
            ConfirmCommand = new RelayCommand(() =>
            {
                RemarkPrinterName();
            });
        }

        /// <summary>
        /// 备注打印机名称
        /// </summary>
        private void RemarkPrinterName()
        {
            // A blank name sends no request and only moves focus back to the txtName box.
            if (string.IsNullOrWhiteSpace(PrinterName))
            {
                Util.SetTextFocus("txtName", mainWin);
                return;
            }
            Task<ApiResult<bool>> remarkTask = Task<ApiResult < bool >>.Factory.StartNew(() =>
            {
                ApiResult<bool> result = null;
                if (!string.IsNullOrWhiteSpace(upid))
                {
                    // PrinterName is read inside the task, so the value sent is whatever the
                    // property holds when the task runs.
                    result = pBiz.SetHostPrinterRemark(upid, PrinterName);
                }
                else {
                    result = pBiz.SetExtendPrinterRemark(spid, PrinterName);
                }
                return result;
            });
            var priResult = remarkTask.Result;
            // Success needs both code 200 and Data true; code 200 with Data false still shows the
            // error and keeps the window open.
            if (priResult.Code != 200 || !priResult.Data)
            {
                Logger.Error("修改打印机备注名异常。" + priResult.Msg);
                TipWinHelper.ConfirmWin("提示", priResult.Msg, true, null);
                return;
            }
            // The callback runs only after a successful save and before the window closes.
            if (callback != null)
            {
                callback();
            }
            CloseWindow();
        }
        #endregion
    }

}
