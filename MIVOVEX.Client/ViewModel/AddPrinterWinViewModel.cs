/*
 * Backs the add-cloud-printer window. The user enters a printer code, the find command looks up
 * the matching shared printer through PrinterBiz, and after the user confirms in a tip window the
 * current user is joined to it. Each PrinterBiz call runs on a task, but its Result is read
 * straight away, so the calling thread waits for it. The tip visibility marks an empty or
 * unmatched code, and a successful join reports the returned auto-audit flag to the creator's
 * callback before the window closes.
 */
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Entity.ResponseParam;
using GalaSoft.MvvmLight.Command;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 添加打印机视图
    /// </summary>
    public class AddPrinterWinViewModel : BaseViewModel
    {
        public AddPrinterWinViewModel(Window win, Action<bool> callback)
            : base(win)
        {
            // The callback receives IsAutoAudit after a successful join and may be null, since it
            // is invoked with ?.
            callBack = callback;
            InitBaseInfo();

            RegisterCommand();
        }

        private Visibility showTipVisi;
        public Visibility ShowTipVisi
        {
            get
            {
                return showTipVisi;
            }

            set
            {
                showTipVisi = value;
                this.RaisePropertyChanged("ShowTipVisi");
            }
        }

        /// <summary>
        /// 硬件编码
        /// </summary>
        private string printerCode;

        public string PrinterCode
        {
            get
            {
                return printerCode;
            }

            set
            {
                printerCode = value;
                this.RaisePropertyChanged("PrinterCode");
            }
        }

        public RelayCommand FindPrinterCommand
        {
            get; set;
        }
        public RelayCommand CloseAddPrinterWinCommand
        {
            get; set;
        }
        public RelayCommand CheckZJCodeCommand
        {
            get; set;
        }

        /// <summary>
        /// 回调触发
        /// </summary>
        Action<bool> callBack = null;

        private PrinterBiz pBiz = null;

        /// <summary>
        /// 初始化基础信息
        /// </summary>
        private void InitBaseInfo()
        {
            pBiz = new PrinterBiz();
            // The tip stays hidden until a search is attempted with a blank or unmatched code.
            ShowTipVisi = Visibility.Hidden;
        }

        /// <summary>
        /// 注册各个交互命令
        /// </summary>
        private void RegisterCommand()
        {
            CloseAddPrinterWinCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });

            FindPrinterCommand = new RelayCommand(() =>
            {
                CheckPrinterCode();
            });

            CheckZJCodeCommand = new RelayCommand(() =>
            {
                // This command only moves focus to the code box; it performs no check.
                Util.SetTextFocus("txtPrinterCode", mainWin);
            });
        }

        /// <summary>
        /// 检查打印机编码
        /// </summary>
        private void CheckPrinterCode()
        {
            // A blank code shows the tip without calling the service.
            if (string.IsNullOrWhiteSpace(PrinterCode))
            {
                ShowTipVisi = Visibility.Visible;
                Util.SetTextFocus("txtPrinterCode", mainWin);
            }
            else
            {
                Task<ApiResult<SearchHostPriRespParam>> task = Task<ApiResult<SearchHostPriRespParam>>.Factory.StartNew(() =>
                {
                    return pBiz.SearchYunPrinterInfo(PrinterCode);
                });

                // Reading Result blocks until the search returns; an exception thrown inside the
                // task surfaces here wrapped in an AggregateException.
                ApiResult<SearchHostPriRespParam> resultModel = task.Result;
                // A non-200 code and a missing Data are both treated as "not found", and the same
                // tip is shown for each.
                if (resultModel.Code != 200 || resultModel.Data == null)
                {
                    ShowTipVisi = Visibility.Visible;
                    Util.SetTextFocus("txtPrinterCode", mainWin);
                    Logger.Error("查找云打印主机出错。" + resultModel.Msg);
                }
                else
                {
                    ShowTipVisi = Visibility.Hidden;
                    SearchHostPriRespParam entity = resultModel.Data;
                    // JoinPrinter runs only from the confirm button's action; cancelling leaves
                    // the window open with the code unchanged.
                    TipWinHelper.CustomerWin("添加云打印机", "为您查询到【" + entity.nickname + "】共享的打印机，是否确认添加？", "确认", true, "取消", true, true, () =>
                     {
                         JoinPrinter(entity);
                     });
                }
            }
        }

        /// <summary>
        /// 加入打印机
        /// </summary>
        /// <param name="entity"></param>
        private void JoinPrinter(SearchHostPriRespParam entity)
        {
            // The request combines the search result and the session: creatorid is copied, upid is
            // the found printer's id, and userid comes from AppDataCache.UserInfo.
            ExtendJionPriParam requestEntity = new ExtendJionPriParam();
            requestEntity.creatorid = entity.creatorid;
            requestEntity.upid = entity.id;
            requestEntity.userid = AppDataCache.UserInfo.id;

            Task<ApiResult<ExtendJionRespParam>> task = Task<ApiResult<ExtendJionRespParam>>.Factory.StartNew(() =>
            {
                return pBiz.ExtendJionPriterList(requestEntity);
            });

            ApiResult<ExtendJionRespParam> resultModel = task.Result;
            // A 200 response still counts as a failure when Data is null or Data.Result is false,
            // and the server's Msg is shown.
            if (resultModel.Code != 200 || resultModel.Data == null || !resultModel.Data.Result)
            {
                Logger.Error("添加云打印主机出错。" + resultModel.Msg);
                TipWinHelper.ConfirmWin("提示", resultModel.Msg);
            }
            else
            {
                // The callback runs before the window closes; on failure the window stays open so
                // the user can try again.
                callBack?.Invoke(resultModel.Data.IsAutoAudit);

                CloseWindow();
            }
        }
    }
}
