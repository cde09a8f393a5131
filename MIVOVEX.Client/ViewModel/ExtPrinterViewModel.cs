/*
 * Backs the extension-printer view: it lists the printers returned by
 * PrinterBiz.QueryExtendPriterList and offers commands to add, rename, delete, share and view
 * print records. LoadExtPrinter is the single reload path. It fetches the list on a worker task
 * and waits for it, maps each reply item into an ExtendPrinterEntity, switches the view between
 * the printer list and the add-printer panel, and hides the loading and refresh overlays.
 * Construction shows the loading overlay and queues the first load; the refresh, add, rename and
 * delete flows can each end by calling LoadExtPrinter again. Unlike the window view models, it
 * derives from ViewModelBase and takes no window.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 分机端
    /// </summary>
    public class ExtPrinterViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// Visible from construction until the first LoadExtPrinter finishes, whether it succeeds
        /// or fails.
        /// </summary>
        private Visibility loadGridVisi;
        /// <summary>
        /// 可见性
        /// </summary>
        public Visibility LoadGridVisi
        {
            get { return loadGridVisi; }
            set
            {
                loadGridVisi = value;
                RaisePropertyChanged("LoadGridVisi");
            }
        }
        /// <summary>
        /// Shown only when a successful load returns an empty list, taking the place of the printer
        /// list and function bar.
        /// </summary>
        private Visibility addPrinterGridVisi;

        public Visibility AddPrinterGridVisi
        {
            get { return addPrinterGridVisi; }
            set
            {
                addPrinterGridVisi = value;
                RaisePropertyChanged("AddPrinterGridVisi");
            }
        }

        /// <summary>
        /// Hidden together with the printer list whenever a load returns an empty list.
        /// </summary>
        private Visibility functionBarVisi;
        /// <summary>
        /// 功能栏可见性
        /// </summary>
        public Visibility FunctionBarVisi
        {
            get { return functionBarVisi; }
            set
            {
                functionBarVisi = value;
                RaisePropertyChanged("FunctionBarVisi");
            }
        }
        private ObservableCollection<ExtendPrinterEntity> printerCollection;
        /// <summary>
        /// 打印机列表
        /// </summary>
        public ObservableCollection<ExtendPrinterEntity> PrinterCollection
        {
            get { return printerCollection; }
            set
            {
                printerCollection = value;
                RaisePropertyChanged("PrinterCollection");
            }
        }
        /// <summary>
        /// Shown by the refresh command, and hidden by LoadExtPrinter on both its success and
        /// failure paths.
        /// </summary>
        private Visibility refreshGridVisi;
        /// <summary>
        /// 刷新中
        /// </summary>
        public Visibility RefreshGridVisi
        {
            get { return refreshGridVisi; }
            set
            {
                refreshGridVisi = value;
                RaisePropertyChanged("RefreshGridVisi");
            }
        }

        /// <summary>
        /// Set by each successful load: visible when at least one printer came back.
        /// </summary>
        private Visibility printerGridVisi;
        /// <summary>
        /// 打印机
        /// </summary>
        public Visibility PrinterGridVisi
        {
            get { return printerGridVisi; }
            set
            {
                printerGridVisi = value;
                RaisePropertyChanged("PrinterGridVisi");
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 删除打印机
        /// </summary>
        public RelayCommand<object> DeletePrinterCommand { get; set; }
        /// <summary>
        /// 获取打印记录列表
        /// </summary>
        public RelayCommand<object> GetPrintRecordCommand { get; set; }
        /// <summary>
        /// 获取所有的打印记录
        /// </summary>
        public RelayCommand GetAllPrinterCommand { get; set; }
        /// <summary>
        /// 刷新分机端打印机列表
        /// </summary>
        public RelayCommand RefreshExtPrinter { get; set; }
        /// <summary>
        /// 添加打印机
        /// </summary>
        public RelayCommand AddPrinterCommand { get; set; }
        /// <summary>
        /// 复制打印机
        /// </summary>
        public RelayCommand<object> CopyPrinterCommand { get; set; }
        /// <summary>
        /// 编辑名称
        /// </summary>
        public RelayCommand<object> EditNameCommand { get; set; }
        /// <summary>
        /// 服务过期
        /// </summary>
        public RelayCommand<object> ExpiredCommand { get; set; }
        /// <summary>
        /// 查看APP帮助中心
        /// </summary>
        public RelayCommand ShowAppHelpInfoCommand { get; set; }
        #endregion
        /// <summary>
        /// Created in InitBaseInfo before the first load is queued.
        /// </summary>
        private PrinterBiz pBiz = null;

        #region 构造函数
        public ExtPrinterViewModel()
        {
            InitBaseInfo();
            RegisterCommand();
        }
        #endregion

        #region 方法
        private void InitBaseInfo()
        {
            pBiz = new PrinterBiz();
            RefreshGridVisi = Visibility.Collapsed;
            LoadGridVisi = Visibility.Visible;
            // LoadExtPrinter runs at once if constructed on the UI thread, otherwise it is queued
            // to it. The loading overlay set above stays visible until the load ends.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LoadExtPrinter();
            });
        }

        private void RegisterCommand()
        {
            // The argument is ignored; this command only shows the fixed expiry notice.
            ExpiredCommand = new RelayCommand<object>((arg) =>
            {
                TipWinHelper.ConfirmWin("提示", "主机端云打印服务已过期，需主机续费后继续使用。", true);
            });
            EditNameCommand = new RelayCommand<object>((arg) =>
                {
                    if (arg == null)
                    {
                        return;
                    }
                    // An empty string goes first and the argument's text second. The callback
                    // reloads the list on a worker task instead of the calling thread.
                    var winRef = new EditNameWin(string.Empty, arg.ToString(), () =>
                    {
                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            LoadExtPrinter();
                        });
                    });
                    winRef.ShowDialog();
                });
            ShowAppHelpInfoCommand = new RelayCommand(() =>
            {
                RedirectWebHelper.RedirectAppHelpCenter();
            });
            AddPrinterCommand = new RelayCommand(() =>
            {
                // AddPrinterWin reports a bool. False means the request was only sent and is
                // pending review, so a notice is shown; true reloads the list right away.
                var addWin = new AddPrinterWin(arg =>
                {
                    if (!arg)
                    {
                        TipWinHelper.ConfirmWin("提示", "申请已发送，审核中......", true);
                        return;
                    }
                    else
                    {
                        LoadExtPrinter();
                    }
                });
                addWin.ShowDialog();
            });

            CopyPrinterCommand = new RelayCommand<object>((arg) =>
                {
                    if (arg == null)
                    {
                        return;
                    }
                    // The action is logged first. The argument is then formatted into the share
                    // message, which is placed on the clipboard.
                    OpenBiz.WriteOLog("快速复制");
                    var text = string.Format("福利来了，下载易印云打印，搜索主机码：{0}，使用云打印机！", arg);
                    System.Windows.Clipboard.SetDataObject(text);
                    TipWinHelper.ConfirmWin("提示", "复制成功，快去分享吧！", true);
                });

            RefreshExtPrinter = new RelayCommand(() =>
            {
                // The refresh overlay shows at once; LoadExtPrinter hides it when the load ends.
                RefreshGridVisi = Visibility.Visible;
                Task.Factory.StartNew(() => LoadExtPrinter());
            });

            GetAllPrinterCommand = new RelayCommand(() =>
                {
                    // An empty string is passed here, where GetPrintRecordCommand below passes one
                    // printer's value.
                    var recordWin = new PrintRecordWin(string.Empty, false);
                    recordWin.ShowDialog();

                });

            GetPrintRecordCommand = new RelayCommand<object>(arg =>
                {
                    if (arg == null)
                    {
                        return;
                    }
                    var recordWin = new PrintRecordWin(arg.ToString(), false);
                    recordWin.ShowDialog();
                });

            DeletePrinterCommand = new RelayCommand<object>(arg =>
                {
                    if (arg == null)
                    {
                        return;
                    }
                    // Deletion waits for the user's confirmation, and the argument is converted
                    // with ToString inside the confirmation callback.
                    TipWinHelper.CustomerWin("提示", "确认删除该打印机？", "确认", true, "取消", true, true, () =>
                    {
                        DeleteExtPrinter(arg.ToString());
                    });
                });
        }
        /// <summary>
        /// 删除分机连接
        /// </summary>
        /// <param name="id"></param>
        private void DeleteExtPrinter(string id)
        {
            // Blocks until DeleteJionRequest returns.
            var task = Task<ApiResult<bool>>.Factory.StartNew(() =>
            {
                return pBiz.DeleteJionRequest(id);
            });
            var result = task.Result;
            // Failure means either a non-200 code or a 200 reply whose Data is false. Both cases
            // show Msg and skip the reload.
            if (result.Code != 200 || !result.Data)
            {
                Logger.Error("删除分机出错。" + result.Msg);
                TipWinHelper.ConfirmWin("提示", result.Msg, true);
                return;
            }
            LoadExtPrinter();
        }
        /// <summary>
        /// 加载分机端打印机列表
        /// </summary>
        private void LoadExtPrinter()
        {
            // Task.Result waits for the list, so the caller's thread is held here until
            // QueryExtendPriterList returns.
            var task = Task<ApiResult<System.Collections.Generic.List<ExtendPriRespParam>>>.Factory.StartNew(() =>
            {
                return pBiz.QueryExtendPriterList();
            });
            var result = task.Result;
            // On failure the current collection is kept and only the overlays are cleared, so the
            // previous list stays on screen.
            if (result.Code != 200)
            {
                Logger.Error("获取分机端打印机列表出错:" + result.Msg);
                TipWinHelper.ConfirmWin("提示", result.Msg, true);
                RefreshGridVisi = Visibility.Collapsed;
                LoadGridVisi = Visibility.Collapsed;
                return;
            }
            ExtendPrinterEntity entity = null;
            // Each load fills a new collection and raises the change once it is full, so rows are
            // rebuilt, not merged.
            printerCollection = new ObservableCollection<ExtendPrinterEntity>();
            foreach (var item in result.Data)
            {
                entity = new ExtendPrinterEntity();
                entity.Id = item.id;
                entity.NickName = item.nickname;
                entity.PrinterCode = item.printercode;
                entity.CreatedTime = item.createdtime;
                entity.PrinterName = item.printername;
                entity.PrinterRemake = item.printerremake;
                // A blank remark falls back to the printer name; for example, printerremake "  "
                // with printername "P1" gives "P1".
                entity.PrinterRemarkName = string.IsNullOrWhiteSpace(item.printerremake) ? item.printername : item.printerremake;
                entity.State = item.state;
                entity.UPId = item.upid;
                entity.UserId = item.userid;
                // validly chooses between two mutually exclusive badges. A valid printer shows the
                // unexpired state, and an invalid one shows the expired state that ExpiredCommand
                // explains.
                if (item.validly)//有效
                {
                    entity.ExpiredVisi = Visibility.Collapsed;
                    entity.UnexpiredVisi = Visibility.Visible;
                }
                else
                {
                    entity.ExpiredVisi = Visibility.Visible;
                    entity.UnexpiredVisi = Visibility.Collapsed;
                }
                PrinterCollection.Add(entity);
            }
            RaisePropertyChanged("PrinterCollection");
            // An empty list swaps the printer grid and function bar for the add-printer panel; a
            // non-empty list does the reverse.
            if (PrinterCollection.Count == 0)
            {
                PrinterGridVisi = Visibility.Collapsed;
                AddPrinterGridVisi = Visibility.Visible;
                FunctionBarVisi = Visibility.Collapsed;
            }
            else
            {
                PrinterGridVisi = Visibility.Visible;
                AddPrinterGridVisi = Visibility.Collapsed;
                FunctionBarVisi = Visibility.Visible;
            }
            // Both overlays are cleared here and on the failure path above.
            RefreshGridVisi = Visibility.Collapsed;
            LoadGridVisi = Visibility.Collapsed;
        }
        #endregion

    }
}
