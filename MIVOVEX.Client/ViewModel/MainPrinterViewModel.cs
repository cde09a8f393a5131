/*
 * Drives the host-printer screen: at construction it reads the local printer names and hardware
 * identifiers, registers this host's printers with the server on a pool thread, and then loads the
 * host printer list and the user's quota. LoadPrinter is the central refresh. It queries the
 * server by an uppercased CPU-plus-machine-GUID key and the MAC, then rebuilds PrinterCollection
 * with shared printers first. The share, cancel-share, rename and extension-window paths all end
 * in LoadPrinter, and a dispatcher timer calls it on an interval. IsExpired is read from
 * AppDataCache and updated by RefreshUserInfo, and it decides which expired or unexpired visuals
 * each row gets as the row is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using MIVOVEX.Common;
using MIVOVEX.BLL;
using MIVOVEX.Entity;
using GalaSoft.MvvmLight.Threading;
using MIVOVEX.Client.View;
using MIVOVEX.Client.Helper;
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Entity.RequestParam;
using System.Windows;
using System.Collections.ObjectModel;
using MIVOVEX.Entity.Enum;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace MIVOVEX.Client.ViewModel
{
    public class MainPrinterViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Used only by SetScrollViewer to find the element named "sv".
        /// </summary>
        private UserControl control = null;
        private PrinterBiz pBiz = null;
        private string MAC = string.Empty;
        /// <summary>
        /// Together with CPUID this forms the host key: (CPUID + MACHINEGUID).ToUpper() is sent as
        /// cpucode at init and as the query key in LoadPrinter.
        /// </summary>
        private string MACHINEGUID = string.Empty;
        private string CPUID = string.Empty;
        /// <summary>
        /// Only used for oldcpucode (CPUID + DISKCODE) in the init request.
        /// </summary>
        private string DISKCODE = string.Empty;
        /// <summary>
        /// Local printer names, captured once in InitBaseInfo and sent as prilist; later reloads do
        /// not re-read them.
        /// </summary>
        private List<string> PNLst = null;

        /// <summary>
        /// Shown by InitPrinterInfo for the first load and collapsed when LoadPrinter finishes or
        /// fails, or when init returns false.
        /// </summary>
        private Visibility loadGridVisi;
        public Visibility LoadGridVisi
        {
            get { return loadGridVisi; }
            set { loadGridVisi = value; RaisePropertyChanged("LoadGridVisi"); }
        }
        private Visibility refreshGridVisi;
        public Visibility RefreshGridVisi
        {
            get { return refreshGridVisi; }
            set { refreshGridVisi = value; RaisePropertyChanged("RefreshGridVisi"); }
        }

        private ObservableCollection<HostPrinterEntity> printerCollection;
        public ObservableCollection<HostPrinterEntity> PrinterCollection
        {
            get { return printerCollection; }
            set { printerCollection = value; RaisePropertyChanged("PrinterCollection"); }
        }

        //总允许共享打印机数量
        private int allPrinterCount;//总允许共享打印机数量
        /// <summary>
        /// Filled from user.buyqty in RefreshUserInfo, next to SharedPrinterCount from user.useqty.
        /// </summary>
        public int AllPrinterCount
        {
            get { return allPrinterCount; }
            set { allPrinterCount = value; RaisePropertyChanged("AllPrinterCount"); }
        }

        //已经共享打印机数量
        private int sharedPrinterCount;
        public int SharedPrinterCount
        {
            get { return sharedPrinterCount; }
            set { sharedPrinterCount = value; RaisePropertyChanged("SharedPrinterCount"); }
        }

        //到期时间
        private string expireTime;
        /// <summary>
        /// Short date of vipendtime, or empty when the user has no end time.
        /// </summary>
        public string ExpireTime
        {
            get { return expireTime; }
            set { expireTime = value; RaisePropertyChanged("ExpireTime"); }
        }

        //是否过期
        private bool isExpired;
        /// <summary>
        /// Read by SetPrinterCollection while rows are built, so rows already shown keep their old
        /// expired state until the next LoadPrinter.
        /// </summary>
        public bool IsExpired
        {
            get { return isExpired; }
            set { isExpired = value; RaisePropertyChanged("IsExpired"); }
        }

        public RelayCommand<object> EditNameCommand { get; set; }//编辑名字.
        public RelayCommand<object> ExpiredCommand { get; set; }//当服务过期单击

        public RelayCommand BuyCommand { get; set; }//购买服务器.
        public RelayCommand ShowAppHelpInfoCommand { get; set; }//帮助.
        public RelayCommand RefreshPrinterCommand { get; set; }//刷新打印机.
        public RelayCommand<object> CopyPrinterCommand { get; set; }//复制主机打印机.
        public RelayCommand<object> ShowExtPrinterCommand { get; set; }//显示分机打印机
        public RelayCommand<object> PrinterRecordCommand { get; set; }//打印机打印记录
        public RelayCommand<object> CancelSharePrinterCommand { get; set; }//取消共享.
        public RelayCommand<object> SharePrinterCommand { get; set; }//共享打印机.
        public RelayCommand<string> QQSharePrinterInfoCommand { set; get; }
        public RelayCommand<string> WechatSharePrinterInfoCommand { set; get; }
        /// <summary>
        /// InitBaseInfo runs first and starts background loading, so the commands are assigned only
        /// after that work has begun.
        /// </summary>
        public MainPrinterViewModel(UserControl control)
        {
            this.control = control;
            InitBaseInfo();
            RegisterCommand();
        }

        private void InitBaseInfo()
        {
            IsExpired = AppDataCache.IsExpired;
            // The hardware fields below must be filled before InitPrinterInfo and LoadPrinter run,
            // because both build their requests from them.
            PNLst = MIVOVEX.Common.Util.GetAllPrinterNames();
            MAC = Util.GetMacAddress();
            MACHINEGUID = DeviceIDTools.MachineGuid();
            CPUID = Util.GetCpuCode();
            DISKCODE = Util.GetDiskDriveCode();
            pBiz = new PrinterBiz();
            // The refresh overlay starts hidden. RefreshPrinterCommand shows it, and LoadPrinter
            // collapses it after rebuilding the list or failing to load it.
            RefreshGridVisi = System.Windows.Visibility.Collapsed;
            // Returns at once; registration and the first load run on a pool thread.
            InitPrinterInfo();
            RefreshAuditPrinterCount();
        }
        private void RegisterCommand()
        {
            //过期（不能编辑）
            ExpiredCommand = new RelayCommand<object>(arg =>
            {
                TipWinHelper.ConfirmWin("提示", "云打印服务已过期，请续费后继续使用。", true, null);
            });

            EditNameCommand = new RelayCommand<object>(arg =>
            {
                if (arg == null)
                    return;
                // The argument is passed to the rename window, and its callback reloads the list
                // on a new task once a rename is saved.
                EditNameWin win = new EditNameWin(arg.ToString(), string.Empty, () => { Task.Factory.StartNew(() => LoadPrinter()); });
                win.ShowDialog();
            });
            ShowAppHelpInfoCommand = new RelayCommand(() =>
            {
                RedirectWebHelper.RedirectAppHelpCenter();
            });
            RefreshPrinterCommand = new RelayCommand(() =>
            {
                // The overlay is shown before the task starts; LoadPrinter collapses it on both
                // the success and the error path.
                RefreshGridVisi = System.Windows.Visibility.Visible;
                Task.Factory.StartNew(() =>
                {
                    // User info is refreshed before the list so the new rows use the current
                    // IsExpired value.
                    RefreshUserInfo();
                    LoadPrinter();
                });
            });

            BuyCommand = new RelayCommand(() =>
            {
                RedirectWebHelper.OpenCharge();
            });

            //此处复制邀请信息.
            CopyPrinterCommand = new RelayCommand<object>(arg =>
            {
                if (arg == null)
                    return;
                OpenBiz.WriteOLog("快速复制");
                // The success dialog appears only when the copy worked; a failure already shows
                // its own dialog inside CopyInvitingMsg.
                if (CopyInvitingMsg(arg.ToString()))
                {
                    TipWinHelper.ConfirmWin("提示", "复制成功，快去分享吧！", true, null);
                }
            });

            ShowExtPrinterCommand = new RelayCommand<object>(arg =>
            {
                if (arg == null)
                    return;
                ShowExtPrinter(arg.ToString());
            });
            CancelSharePrinterCommand = new RelayCommand<object>(arg =>
            {
                if (arg == null)
                    return;
                // The cancel request runs only from the confirm callback of this dialog.
                TipWinHelper.TipWin("取消分享", "确定取消分享此打印机吗？", true, () => { CancelSharePrinter(arg.ToString()); }, null);
            });

            SharePrinterCommand = new RelayCommand<object>(arg =>
            {
                if (arg == null)
                    return;
                SharePrinter(arg.ToString());
            });
            QQSharePrinterInfoCommand = new RelayCommand<string>(arg =>

            {
                if (arg == null) return;
                // If QQ fails to open, a dialog is shown, but the invite text is still copied on
                // the next line.
                SwitchToQQWeChat.OpenQQ(() => { TipWinHelper.ConfirmWin("提示", "打开QQ失败。", true, null); });
                CopyInvitingMsg(arg.ToString());
            });
            WechatSharePrinterInfoCommand = new RelayCommand<string>(arg =>
            {
                if (arg == null) return;
                // Same as the QQ command: the invite is copied whether or not WeChat opens.
                SwitchToQQWeChat.OpenWeChat(() => { TipWinHelper.ConfirmWin("提示", "打开微信失败。", true, null); });
                CopyInvitingMsg(arg.ToString());
            });
            
           PrinterRecordCommand = new RelayCommand<object>(arg =>
           {
               if (arg == null)
                   return;
               ShowPrinterRecord(arg.ToString());
           });
        }
        

        private void RefreshAuditPrinterCount()
        {
            // The configured interval is in minutes, so "5" gives 5 * 60 * 1000 = 300000 ms; a
            // value that is not numeric makes Convert.ToInt32 throw during construction.
            var time = Convert.ToInt32(AppConfiguration.RefreshExtPrinter) * 60 * 1000;
            var timer = new TimerHelper(() =>
            {
                LoadPrinter();
            }, time, false);
            // Each tick calls LoadPrinter, so the list and the audit red icons refresh without
            // user action.
            timer.StartDispatcherTimer();
        }
        /// <summary>
        /// 刷新滚动条
        /// </summary>
        private void SetScrollViewer()
        {
            if (control == null)
                return;
            // FindName searches the control's name scope and returns null when no "sv" element
            // exists, which is why both lookups are guarded.
            var scrollview = control.FindName("sv");
            if (scrollview == null)
                return;
            var sv = (ScrollViewer)scrollview;
            // Shared printers are listed first, so scrolling to the top brings a newly shared
            // printer into view.
            sv.ScrollToHome();  
        }
        /// <summary>
        /// 刷新用户信息.
        /// </summary>
        private void RefreshUserInfo()
        {
            var h = new LoginHelper();
            // The properties below are read from AppDataCache.UserInfo after this call and are
            // left unchanged when it is null.
            h.RefreshLoginInfo();
            if (AppDataCache.UserInfo != null)
            {
                var user = AppDataCache.UserInfo;
                //总允许共享打印机数量
                AllPrinterCount = user.buyqty;          
                //已经共享打印机数量
                SharedPrinterCount = user.useqty;       
                //到期时间
                ExpireTime = user.vipendtime.HasValue ? user.vipendtime.Value.ToShortDateString() : string.Empty; 
                //是否过期
                IsExpired = AppDataCache.IsExpired;     
            }
        }

        /// <summary>
        /// 复制邀请信息
        /// </summary>
        /// <returns></returns>
        private bool CopyInvitingMsg(string code)
        {
            try
            {
                string msg = "福利来了，下载优印通云打印，搜索主机码：" + code + "，使用我共享的打印机！";
                // Clipboard access can throw when another process holds the clipboard; the catch
                // logs it, shows a dialog and returns false.
                Clipboard.SetDataObject(msg);
                return true;
            }
            catch (Exception e)
            {
                Logger.Error("复制主机码失败。", e);
                TipWinHelper.ConfirmWin("提示", "复制主机码失败。", true, null);
                return false;
            }
        }
        /// <summary>
        /// 取消打印机共享.
        /// </summary>
        /// <param name="upid"></param>
        private void CancelSharePrinter(string upid)
        {
            // The server call runs on a pool thread, but reading Result blocks the caller until it
            // ends, so the method is synchronous in effect.
            Task<ApiResult<HostPriRespParam>> resultTask = Task<ApiResult<HostPriRespParam>>.Factory.StartNew(() =>
            {
                return pBiz.HostCancelShared(upid);
            });
            ApiResult<HostPriRespParam> rlst = resultTask.Result;
            // On any non-200 code the server message is shown and the list is not reloaded.
            if (rlst.Code != 200)
            {
                Logger.Error("取消分享打印机出错。" + rlst.Msg);
                TipWinHelper.ConfirmWin("提示", rlst.Msg, true, null);
                return;
            }
            // Quota counts refresh before the list so the header and the rows agree after the
            // change.
            RefreshUserInfo();
            LoadPrinter();
        }
        /// <summary>
        /// 显示打印机对应的打印记录
        /// </summary>
        /// <param name="upid"></param>
        private void ShowPrinterRecord(string upid)
        {
            PrintRecordWin win = new PrintRecordWin(upid, true);
            win.ShowDialog();
        }
        /// <summary>
        /// 显示分机信息.
        /// </summary>
        /// <param name="upid"></param>
        private void ShowExtPrinter(string upid)
        {
            // The extension window gets a callback that reloads this list.
            FJListWin win = new FJListWin(upid,()=> { LoadPrinter(); });
            win.ShowDialog();
        }
        /// <summary>
        /// 共享打印机
        /// </summary>
        /// <param name="upid"></param>
        private void SharePrinter(string upid)
        {
            // An empty id is ignored without a message.
            if (string.IsNullOrEmpty(upid))
                return;
            Task<ApiResult<HostPriRespParam>> resultTask = Task<ApiResult<HostPriRespParam>>.Factory.StartNew(() =>
            {
                return pBiz.HostQuickShared(upid);
            });
            // Blocks until HostQuickShared returns, like CancelSharePrinter.
            ApiResult<HostPriRespParam> rlst = resultTask.Result;
            if (rlst.Code != 200)
            {
                Logger.Error("分享打印机出错:" + rlst.Msg);
                TipWinHelper.ConfirmWin("提示", rlst.Msg, true, null);
                return;
            }
            RefreshUserInfo();
            LoadPrinter();
            SetScrollViewer();
        }
        /// <summary>
        /// 初始化主机打印机.
        /// </summary>
        private void InitPrinterInfo()
        {
            // The load overlay is shown before the pool-thread work starts.
            LoadGridVisi = System.Windows.Visibility.Visible;
            Task.Factory.StartNew(() =>
            {
                HostPrinterParam ph = new HostPrinterParam();
                ph.mac = MAC;
                // oldcpucode is not uppercased, while cpucode is; for example CPUID "ab" and
                // MACHINEGUID "cd" give cpucode "ABCD", the same key LoadPrinter queries with.
                ph.oldcpucode = CPUID + DISKCODE;
                ph.cpucode = (CPUID + MACHINEGUID).ToUpper();
                ph.prilist = PNLst;
                ApiResult<bool> rlst = pBiz.InitHostPrinter(ph);

                // Success is judged by Data, not by Code. A false result shows the message, hides
                // the load overlay and skips the first load.
                if (!rlst.Data)
                {
                    Logger.Error("初始化主机打印机出错:" + rlst.Msg);
                    TipWinHelper.ConfirmWin("提示", rlst.Msg, true, null);
                    LoadGridVisi = System.Windows.Visibility.Collapsed;
                    return;
                }
                // LoadPrinter and RefreshUserInfo run on the UI thread, so the list query blocks
                // the UI while it waits for Result.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    LoadPrinter();
                    RefreshUserInfo();
                });
            });
        }
        /// <summary>
        /// 加载打印机.
        /// </summary>
        private void LoadPrinter()
        {
      
            Task<ApiResult<List<HostPriRespParam>>> resultTask = Task<ApiResult<List<HostPriRespParam>>>.Factory.StartNew(() =>
            {
                return pBiz.QueryHostPrinterList((CPUID + MACHINEGUID).ToUpper(),MAC);
            });
            // Result blocks the calling thread; both the timer and the UI-thread callers wait
            // here.
            ApiResult<List<HostPriRespParam>> rlst = resultTask.Result;
            if (rlst.Code != 200)
            {
                Logger.Error("加载主机打印机出错。" + rlst.Msg);
                TipWinHelper.ConfirmWin("提示", rlst.Msg, true, null);
                RefreshGridVisi = System.Windows.Visibility.Collapsed;
                LoadGridVisi = System.Windows.Visibility.Collapsed;
                return;
            }
            // Printers with isshared == 1 go first and any other value goes to the second group,
            // each sorted by name descending: shared "A", "B" and unshared "C" give B, A, C.
            List<HostPriRespParam> sharedTmp = rlst.Data.Where(m => m.isshared == 1).OrderByDescending(m => m.printername).ToList();
            List<HostPriRespParam> tmpList = rlst.Data.Where(m => m.isshared != 1).OrderByDescending(m => m.printername).ToList();

            // A new collection is filled on each load instead of being cleared, and the change is
            // raised once it is full, so the view rebinds to the finished list.
            printerCollection = new ObservableCollection<HostPrinterEntity>();
            SetPrinterCollection(sharedTmp);
            SetPrinterCollection(tmpList);
            RaisePropertyChanged("PrinterCollection");
            RefreshGridVisi = System.Windows.Visibility.Collapsed;
            LoadGridVisi = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Appends one row per response item to PrinterCollection, mapping the fields and choosing
        /// each row's visibility pairs.
        /// </summary>
        private void SetPrinterCollection(List<HostPriRespParam> tmpList)
        {
            HostPrinterEntity prienity = null;
            foreach (var item in tmpList)
            {
                prienity = new HostPrinterEntity();
                prienity.ID = item.id;
                prienity.UserId = item.userid;
                prienity.CpuCode = item.cpucode;
                prienity.IsDelete = item.isdelete;
                prienity.IsShared = item.isshared;
                prienity.Mac = item.mac;
                prienity.PrinterCode = item.printercode;
                prienity.PrinterId = item.printerid;
                prienity.PrinterName = item.printername;
                prienity.PrinterRemake = item.printerremake;
                // Falls back to the printer name when no remark is set: remark "" and name "HP"
                // give "HP".
                prienity.PrinterRemarkName = string.IsNullOrEmpty(item.printerremake) ? item.printername : item.printerremake;
                prienity.ShareCount = item.sharecount;
                prienity.CreatedTime = item.createdtime;
                // The red icon appears only when audit equals true.
                prienity.RedIconVisi = item.audit == true ? Visibility.Visible : Visibility.Collapsed;

                // Each expired/unexpired pair is set as opposites, so exactly one of the two is
                // visible.
                if (IsExpired == true)
                {
                    prienity.ExpiredVisi = Visibility.Visible;
                    prienity.UnexpiredVisi = Visibility.Collapsed;
                }
                else
                {
                    prienity.ExpiredVisi = Visibility.Collapsed;
                    prienity.UnexpiredVisi = Visibility.Visible;
                }

                // Only isshared == 1 counts as shared; any other value shows the unshared visuals.
                if (item.isshared == 1)
                {
                    prienity.SharedVisi = Visibility.Visible;
                    prienity.UnsharedVisi = Visibility.Collapsed;
                }
                else
                {
                    prienity.SharedVisi = Visibility.Collapsed;
                    prienity.UnsharedVisi = Visibility.Visible;
                }
                PrinterCollection.Add(prienity);
            }
        }
    }
}
