/*
 * Backs a paged, filterable list of print records in a window, for either a host or an extension
 * client depending on the constructor flag. The constructor fills the task-source and print-state
 * filter lists, then loads page 1, and only after that creates the commands. Every filter, search,
 * paging and refresh command resets or moves PageIndex and then calls LoadPrintRecord.
 * LoadPrintRecord queries the host or extension list API and rebuilds LstPrintRecords from the
 * response. The check-all, selection and reprint logic does not keep selection in the view model.
 * It reads the check boxes straight from the "RecordGrid" DataGrid in the window, so those methods
 * depend on that control's name and on its first column's "cbx" template element.
 */
using GalaSoft.MvvmLight.Command;
using MIVOVEX.BLL;
using MIVOVEX.Client.Helper;
using MIVOVEX.Common;
using MIVOVEX.Common.API;
using MIVOVEX.Entity;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Entity.ResponseParam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MIVOVEX.SokCall;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// PrintRecordWin.xaml 的视图模型
    /// </summary>
    public class PrintRecordWinViewModel : BaseViewModel
    {
        /// <summary>
        /// One-based page number sent to the list API; paging commands keep it at 1 or above.
        /// </summary>
        private int pageIndex = PAGE_INDEX;

        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; RaisePropertyChanged("PageIndex"); }
        }
        /// <summary>
        /// Page size sent to the list API; every command that reloads sets it back to PAGE_SIZE.
        /// </summary>
        private int pageSize = PAGE_SIZE;

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; RaisePropertyChanged("PageSize"); }
        }

        /// <summary>
        /// Passed as the user-name filter on every reload after the first; the initial load in
        /// InitBaseInfo passes an empty string instead.
        /// </summary>
        private string searchUserName;
        /// <summary>
        /// 搜索用户名
        /// </summary>
        public string SearchUserName
        {
            get { return searchUserName; }
            set { searchUserName = value; RaisePropertyChanged("SearchUserName"); }
        }

        /// <summary>
        /// Page count derived in LoadPrintRecord from the response's DataSize and PageSize;
        /// NextPageCommand uses it as the upper bound.
        /// </summary>
        private int totalPages;
        public int TotalPages
        {
            get { return totalPages; }
            set { totalPages = value; RaisePropertyChanged("TotalPages"); }
        }

        private int totalRecords;

        public int TotalRecords
        {
            get { return totalRecords; }
            set { totalRecords = value; RaisePropertyChanged("TotalRecords"); }
        }

        /// <summary>
        /// Its ID is sent as the task-source filter, so it must be non-null before LoadPrintRecord
        /// runs.
        /// </summary>
        private TaskSourceEntity selectedTaskSource;

        public TaskSourceEntity SelectedTaskSource
        {
            get { return selectedTaskSource; }
            set { selectedTaskSource = value; RaisePropertyChanged("SelectedTaskSource"); }
        }
        private List<TaskSourceEntity> lstTaskSource;

        public List<TaskSourceEntity> LstTaskSource
        {
            get { return lstTaskSource; }
            set { lstTaskSource = value; RaisePropertyChanged("LstTaskSource"); }
        }
        /// <summary>
        /// Its ID is sent as the print-state filter, so it must be non-null before LoadPrintRecord
        /// runs.
        /// </summary>
        private PrinterStateEntity selectedState;

        public PrinterStateEntity SelectedState
        {
            get { return selectedState; }
            set { selectedState = value; RaisePropertyChanged("SelectedState"); }
        }
        private List<PrinterStateEntity> lstPrinterState;

        public List<PrinterStateEntity> LstPrinterState
        {
            get { return lstPrinterState; }
            set { lstPrinterState = value; RaisePropertyChanged("LstPrinterState"); }
        }

        /// <summary>
        /// Rows of the current page, rebuilt as a new list on each successful load and sorted
        /// newest print time first.
        /// </summary>
        private List<PrintRecordEntity> lstPrintRecords;

        public List<PrintRecordEntity> LstPrintRecords
        {
            get { return lstPrintRecords; }
            set { lstPrintRecords = value; RaisePropertyChanged("LstPrintRecords"); }
        }
        private PrintRecordEntity selectedRecord;

        public PrintRecordEntity SelectedRecord
        {
            get { return selectedRecord; }
            set { selectedRecord = value; RaisePropertyChanged("SelectedRecord"); }
        }
        /// <summary>
        /// Collapsed for a host and visible otherwise; FaQiRenVisi is always set to the opposite
        /// value.
        /// </summary>
        private Visibility zhuJiMaVisi;

        public Visibility ZhuJiMaVisi
        {
            get { return zhuJiMaVisi; }
            set { zhuJiMaVisi = value; RaisePropertyChanged("ZhuJiMaVisi"); }
        }
        private Visibility faQiRenVisi;

        public Visibility FaQiRenVisi
        {
            get { return faQiRenVisi; }
            set { faQiRenVisi = value; RaisePropertyChanged("FaQiRenVisi"); }
        }
        /// <summary>
        /// 刷新表格控件
        /// </summary>
        private Visibility refreshGridVisi;

        public Visibility RefreshGridVisi
        {
            get { return refreshGridVisi; }
            set { refreshGridVisi = value; RaisePropertyChanged("RefreshGridVisi"); }
        }
        /// <summary>
        /// 显示表格控件
        /// </summary>
        private Visibility showDataGridVisi;

        public Visibility ShowDataGridVisi
        {
            get { return showDataGridVisi; }
            set { showDataGridVisi = value; RaisePropertyChanged("ShowDataGridVisi"); }
        }
        /// <summary>
        /// Header check-box state; CheckAllRecord copies it to every enabled row check box, and
        /// each successful load resets it to false.
        /// </summary>
        private bool isHeaderChecked;
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsHeaderChecked
        {
            get { return isHeaderChecked; }
            set { isHeaderChecked = value; RaisePropertyChanged("IsHeaderChecked"); }
        }
        /// <summary>
        /// 全选命令
        /// </summary>
        public RelayCommand CheckAllCommand { set; get; }
        /// <summary>
        /// 前一页命令
        /// </summary>
        public RelayCommand PrePageCommand { set; get; }
        /// <summary>
        /// 下一页命令
        /// </summary>
        public RelayCommand NextPageCommand { set; get; }
        /// <summary>
        /// 关闭打印记录窗体命令
        /// </summary>
        public RelayCommand ClosePrintRecordWinCommand { set; get; }
        /// <summary>
        /// 打印类型改变命令
        /// </summary>
        public RelayCommand TaskSourceChangeCommand { set; get; }
        /// <summary>
        /// 状态类型改变命令
        /// </summary>
        public RelayCommand PrintStateChangeCommand { set; get; }
        /// <summary>
        /// 查找发起人命令
        /// </summary>
        public RelayCommand CheckFJUserCommand { set; get; }
        /// <summary>
        /// 刷新记录命令
        /// </summary>
        public RelayCommand RefreshRecordCommand { set; get; }
        /// <summary>
        /// 重新打印命令
        /// </summary>
        public RelayCommand ReprintCommand { set; get; }

        /// <summary>
        /// Set by ChkRecordCommand to true when at least one row check box is checked.
        /// </summary>
        private bool reprintEnabled = false;
        /// <summary>
        /// 重新打印是否可用
        /// </summary>
        public bool ReprintEnabled
        {
            get { return reprintEnabled; }
            set { reprintEnabled = value; RaisePropertyChanged("ReprintEnabled"); }
        }
        /// <summary>
        /// 多选框选中命令
        /// </summary>
        public RelayCommand ChkRecordCommand { set; get; }

        /// <summary>
        /// Defaults that paging and filter commands restore; page numbering starts at 1.
        /// </summary>
        private const int PAGE_INDEX = 1;
        private const int PAGE_SIZE = 10;
        /// <summary>
        /// Identifier passed unchanged to both the host and extension list APIs.
        /// </summary>
        private string upId = string.Empty;
        /// <summary>
        /// Chooses between the host and extension APIs for listing and reprinting, and decides
        /// which of the two columns is shown.
        /// </summary>
        private bool isHost = false;

        private PrinterBiz pBiz = null;

        /// <summary>
        /// The initial load runs inside InitBaseInfo before RegisterCommand, so every command
        /// property is still null while page 1 is loading.
        /// </summary>
        public PrintRecordWinViewModel(Window win, string upid, bool isHost)
            : base(win)
        {
            upId = upid;
            this.isHost = isHost;
            InitBaseInfo();
            RegisterCommand();
        }

        /// <summary>
        /// 初始化基本信息
        /// </summary>
        private void InitBaseInfo()
        {
            // Created here, before LoadPrintRecord, because both list calls go through it.
            pBiz = new PrinterBiz();

            // A host shows the FaQiRenVisi element and hides ZhuJiMaVisi; an extension client does
            // the reverse.
            if (isHost)
            {
                ZhuJiMaVisi = Visibility.Collapsed;
                FaQiRenVisi = Visibility.Visible;
            }
            else
            {
                ZhuJiMaVisi = Visibility.Visible;
                FaQiRenVisi = Visibility.Collapsed;
            }

            RefreshGridVisi = Visibility.Collapsed;
            ShowDataGridVisi = Visibility.Visible;
            // Must run before LoadPrintRecord, which reads SelectedState.ID and
            // SelectedTaskSource.ID.
            InitPrinterState();
            LoadPrintRecord(string.Empty);
        }

        /// <summary>
        /// 初始化打印状态
        /// </summary>
        private void InitPrinterState()
        {
            // Builds the task-source options from the enum's value-to-name dictionary, ordered by
            // ID, and preselects the lowest ID.
            List<TaskSourceEntity> lstTaskSources = new List<TaskSourceEntity>();
            Dictionary<int, string> toDicTaskSources = EnumUtility.ToDictionary(typeof(TaskSourceEnum));
            foreach (KeyValuePair<int, string> kv in toDicTaskSources)
            {
                lstTaskSources.Add(new TaskSourceEntity { ID = kv.Key, TaskSource = kv.Value });
            }
            LstTaskSource = lstTaskSources.OrderBy(p => p.ID).ToList();
            SelectedTaskSource = LstTaskSource.FirstOrDefault();

            int enumValue = 0;
            object[] objAttrs = null;
            PrinterStateEntity printerState = null;
            DescriptionAttribute desc = null;

            List<PrinterStateEntity> lstPrinterStates = new List<PrinterStateEntity>();

            // Builds the print-state options by reflecting over the PrintState enum fields, taking
            // each label from its DescriptionAttribute.
            Type tStateEnum = typeof(PrintState);

            FieldInfo[] fields = tStateEnum.GetFields();

            foreach (FieldInfo fi in fields)
            {
                // An enum type also exposes the instance field that holds its underlying value,
                // and that field's type is not the enum; this check skips it and keeps only the
                // named members.
                if (fi.FieldType != tStateEnum)
                {
                    continue;
                }
                printerState = new PrinterStateEntity();
                // The named members are static, so the argument passed to GetValue is ignored, and
                // the boxed enum value unboxes to int.
                enumValue = (int)fi.GetValue(fi.Name);
                printerState.ID = enumValue;
                objAttrs = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // A member with no DescriptionAttribute is left out of the list entirely.
                if (objAttrs != null && objAttrs.Length > 0)
                {
                    desc = (DescriptionAttribute)objAttrs[0];
                    printerState.PrinterState = desc.Description;
                    lstPrinterStates.Add(printerState);
                }
            }
            LstPrinterState = lstPrinterStates;
            // Preselects the first state found, so the first query filters by that state.
            SelectedState = lstPrinterStates.FirstOrDefault();
        }

        /// <summary>
        /// 注册命令
        /// </summary>
        private void RegisterCommand()
        {
            ClosePrintRecordWinCommand = new RelayCommand(() =>
            {
                CloseWindow();
            });
            // Changing a filter can shrink the page count below the current page, so the page is
            // reset to 1 before reloading.
            TaskSourceChangeCommand = new RelayCommand(() =>
            {
                PageIndex = PAGE_INDEX;
                PageSize = PAGE_SIZE;
                LoadPrintRecord(SearchUserName);
            });
            PrintStateChangeCommand = new RelayCommand(() =>
            {
                PageIndex = PAGE_INDEX;
                PageSize = PAGE_SIZE;
                LoadPrintRecord(SearchUserName);
            });
            CheckFJUserCommand = new RelayCommand(() =>
            {
                SearchRecordByUserName();
            });
            PrePageCommand = new RelayCommand(() =>
            {
                // Steps back one page but never below 1; for example, page 3 becomes 2, and page 1
                // stays at 1.
                PageIndex = PageIndex - 1 > 0 ? PageIndex - 1 : PAGE_INDEX;
                PageSize = PAGE_SIZE;
                LoadPrintRecord(SearchUserName);
            });
            NextPageCommand = new RelayCommand(() =>
            {
                // Steps forward but caps at TotalPages; for example, with 5 pages, page 5 stays at
                // 5.
                PageIndex = PageIndex + 1 > TotalPages ? TotalPages : PageIndex + 1;
                // With zero records TotalPages is 0, so the cap above yields 0; this puts it back
                // to 1.
                if (PageIndex == 0)
                {
                    PageIndex = PAGE_INDEX;
                }
                PageSize = PAGE_SIZE;
                LoadPrintRecord(SearchUserName);
            });
            RefreshRecordCommand = new RelayCommand(() =>
            {
                // Hides the grid and shows the refresh indicator. LoadPrintRecord swaps them back
                // when the load ends.
                RefreshGridVisi = Visibility.Visible;
                ShowDataGridVisi = Visibility.Collapsed;
                LoadPrintRecord(SearchUserName);
            });
            ReprintCommand = new RelayCommand(() =>
            {
                ReprintOrder();
            });
            CheckAllCommand = new RelayCommand(() =>
            {
                CheckAllRecord();
            });
            // Recomputes ReprintEnabled from the grid's check boxes each time a row check box
            // fires the command.
            ChkRecordCommand = new RelayCommand(() =>
                {
                    List<PrintRecordEntity> lstSelectedPrintRecords = new List<PrintRecordEntity>();
                    AddSelectedPrintRecords(lstSelectedPrintRecords);
                    // ReprintEnabled ends up true only when at least one checked row was found.
                    if (lstSelectedPrintRecords == null || lstSelectedPrintRecords.Count < 1)
                        ReprintEnabled = false;
                    else
                        ReprintEnabled = true;
                });
        }

        /// <summary>
        /// 全选操作
        /// </summary>
        private void CheckAllRecord()
        {
            // Counts enabled row check boxes, so the header can be unchecked when nothing was
            // selectable.
            int enableRecord = 0;
            // Returns without changes when the window has no element named "RecordGrid".
            object dataGridObj = mainWin.FindName("RecordGrid");
            if (dataGridObj == null)
                return;
            DataGrid dataGrid = dataGridObj as DataGrid;
            CheckBox checkBox = null;
            object objTemplate = null;

            ContentPresenter cellContent = null;
            FrameworkElement cell = null;
            ItemCollection rows = dataGrid.Items;
            foreach (var info in rows)
            {
                // Only the first column is read; a row with no generated cell content is skipped.
                cell = dataGrid.Columns[0].GetCellContent(info);
                if (cell != null)
                {
                    cellContent = cell as ContentPresenter;
                    // Finds the "cbx" element inside the cell's data template and casts it to
                    // CheckBox.
                    objTemplate = cellContent.ContentTemplate.FindName("cbx", cell);
                    checkBox = (CheckBox)objTemplate;
                    //只有已完成的打印记录才可多选
                    if (checkBox.IsEnabled)
                    {
                        enableRecord += 1;
                        checkBox.IsChecked = IsHeaderChecked;
                    }
                }
            }
            // With no enabled row check box on the page, the header check box is cleared.
            if (enableRecord <= 0)
                IsHeaderChecked = false;
        }

        /// <summary>
        /// 重新打印
        /// </summary>
        private void ReprintOrder()
        {
            // Selection comes from the grid's checked rows, not from SelectedRecord.
            List<PrintRecordEntity> lstPrintRecords = new List<PrintRecordEntity>();
            AddSelectedPrintRecords(lstPrintRecords);
            List<string> lstTaskIds = lstPrintRecords.Select(m => m.Id).ToList();
            // Nothing is checked, so a prompt is shown and nothing is sent.
            if (lstTaskIds.Count == 0)
            {
                TipWinHelper.ConfirmWin("提示", "请勾选需要重新打印的单据！", true, null);
            }
            else
            {
                OpenBiz.WriteOLog("重新打印");

                // The host path prints in the background and its callback only reports the server
                // update, so no print failure reaches the user from here. A failed extension request
                // shows its message and no "sent" confirmation.
                bool sent = true;
                if (isHost)
                {
                    // Sends the selected task ids through the host socket handler with an empty
                    // callback.
                    Task sendTask = Task.Factory.StartNew(() =>
                    {
                        SSKHander.HostSendPrinting(lstTaskIds, (result) => { });
                    });
                    // Blocks the caller until the send call returns.
                    Task.WaitAll(new[] { sendTask });
                }
                else
                {
                    // Asks the extension API to retry printing the selected ids.
                    Task reStartTask = Task.Factory.StartNew(() =>
                        {
                            ApiResult<bool> result = pBiz.RetryExtendPrint(lstTaskIds);
                            // A null result or a non-200 code is logged and shown.
                            if (result == null || result.Code != 200)
                            {
                                sent = false;
                                Logger.Info(string.Format("消息:{0},Code:{1}", result?.Msg, result?.Code));
                                TipWinHelper.ConfirmWin("提示", result?.Msg ?? "", true, null);
                            }
                        });
                    // Waiting here ensures that the write to sent inside the task is complete
                    // before it is read below.
                    Task.WaitAll(new[] { reStartTask });
                }
                if (!sent)
                    return;
                // Blocks the caller for two seconds before the confirmation appears; the list
                // reloads only after that confirmation is closed.
                Thread.Sleep(2000);
                TipWinHelper.ConfirmWin("提示", "已发送云打印", true, () =>
                {
                    LoadPrintRecord(SearchUserName);
                });
            }
        }
        /// <summary>
        /// Adds every row whose first-column "cbx" check box is checked to the supplied list,
        /// casting each grid item to PrintRecordEntity. If the window has no element named
        /// "RecordGrid", the list is left unchanged.
        /// </summary>
        private void AddSelectedPrintRecords(List<PrintRecordEntity> lstSelectedPrintRecords)
        {
            object dataGridObj = mainWin.FindName("RecordGrid");
            if (dataGridObj == null)
                return;
            DataGrid dataGrid = dataGridObj as DataGrid;
            CheckBox checkBox = null;
            object objTemplate = null;

            ContentPresenter cellContent = null;
            FrameworkElement cell = null;
            ItemCollection rows = dataGrid.Items;
            foreach (var info in rows)
            {
                cell = dataGrid.Columns[0].GetCellContent(info);
                if (cell != null)
                {
                    cellContent = cell as ContentPresenter;
                    objTemplate = cellContent.ContentTemplate.FindName("cbx", cell);
                    checkBox = (CheckBox)objTemplate;
                    if (checkBox.IsChecked.Value)
                    {
                        // The grid item itself is added, so the list holds the same entities as
                        // LstPrintRecords.
                        lstSelectedPrintRecords.Add((PrintRecordEntity)info);
                    }
                }
            }
        }
        /// <summary>
        /// 根据发起人搜索打印任务记录
        /// </summary>
        private void SearchRecordByUserName()
        {
            // A new search starts from page 1 with the default page size.
            PageIndex = PAGE_INDEX;
            PageSize = PAGE_SIZE;
            LoadPrintRecord(SearchUserName);
        }

        /// <summary>
        /// 加载打印任务记录
        /// </summary>
        /// <param name="userName"></param>
        private void LoadPrintRecord(string userName)
        {
            // Runs the list request on a task, but the Result read below blocks the caller until
            // it finishes, so the load is effectively synchronous.
            Task<ApiResult<PageResponse<PriTaskPageRespParam>>> task = System.Threading.Tasks.Task<ApiResult<PageResponse<PriTaskPageRespParam>>>.Factory.StartNew(() =>
            {
                ApiResult<PageResponse<PriTaskPageRespParam>> result = null;
                if (isHost)
                {
                    // PageIndex and PageSize are read inside the task at the time it runs; both
                    // APIs take the same six arguments.
                    result = pBiz.HostPriTaskList(PageIndex, PageSize, upId, userName, SelectedState.ID, SelectedTaskSource.ID);
                }
                else
                {
                    result = pBiz.ExtendPriTaskList(PageIndex, PageSize, upId, userName, SelectedState.ID, SelectedTaskSource.ID);
                }
                return result;
            });
            var apiResult = task.Result;
            // On a code other than 200 the previous list, totals and page index stay as they were.
            // Both early returns restore the grid, so a refresh started by RefreshRecordCommand
            // does not keep its indicator shown.
            if (apiResult.Code != 200)
            {
                Logger.Error("获取主机打印记录出错。" + apiResult.Msg);
                TipWinHelper.ConfirmWin("提示", apiResult.Msg, true, null);
                RefreshGridVisi = Visibility.Collapsed;
                ShowDataGridVisi = Visibility.Visible;
                return;
            }
            if (apiResult.Data == null || apiResult.Data.PageData == null)
            {
                Logger.Error("获取主机打印记录出错。");
                TipWinHelper.ConfirmWin("提示", "获取主机打印记录出错。", true, null);
                RefreshGridVisi = Visibility.Collapsed;
                ShowDataGridVisi = Visibility.Visible;
                return;
            }
            // Rounds the page count up; for example, 23 records at 10 per page gives 2.3, which
            // becomes 3 pages.
            TotalPages = Convert.ToInt32(Math.Ceiling(
                    Convert.ToDouble(apiResult.Data.DataSize)
                    / Convert.ToDouble(apiResult.Data.PageSize)));
            TotalRecords = apiResult.Data.DataSize;
            PrintRecordEntity printRecord = null;
            // A new list is assigned first, then rows are added to it and the list is replaced by
            // a sorted copy at the end.
            this.LstPrintRecords = new List<PrintRecordEntity> ();
            foreach (var info in apiResult.Data.PageData)
            {
                printRecord = new PrintRecordEntity();
                printRecord.Id = info.id;
                printRecord.OrderCode = info.ordercode;
                printRecord.LogMessage = info.message;
                printRecord.NickName = info.nickname;
                printRecord.PrinterCode = info.printercode;
                // The raw status is cast to PrintState both for the record and for the switch
                // below.
                printRecord.PrintStatus = (PrintState)info.printstatus;
                printRecord.PrintTime = info.printtime;
                printRecord.TaskCode = info.taskcode;
                printRecord.UPId = info.upid;
                printRecord.UserId = info.userid;
                printRecord.TaskSource = info.tasksource;
                printRecord.TaskSourceTitle = EnumUtility.GetShowName(typeof(TaskSourceEnum), (int)info.tasksource);
                // Exactly one of the three icons is made visible for Fail, Success and InPrint;
                // any other status leaves all three visibility values untouched.
                switch ((PrintState)info.printstatus)
                {
                    case PrintState.Fail:
                        printRecord.FailVisi = Visibility.Visible;
                        printRecord.InPrintVisi = Visibility.Collapsed;
                        printRecord.SuccessVisi = Visibility.Collapsed;
                        break;
                    case PrintState.Success:
                        printRecord.SuccessVisi = Visibility.Visible;
                        printRecord.FailVisi = Visibility.Collapsed;
                        printRecord.InPrintVisi = Visibility.Collapsed;
                        break;
                    case PrintState.InPrint:
                        printRecord.InPrintVisi = Visibility.Visible;
                        printRecord.SuccessVisi = Visibility.Collapsed;
                        printRecord.FailVisi = Visibility.Collapsed;
                        break;
                }
                this.LstPrintRecords.Add(printRecord);
            }
            // Sorting happens after paging, so it orders only the rows on this page, newest print
            // time first.
            this.LstPrintRecords = this.LstPrintRecords.OrderByDescending(m => m.PrintTime).ToList();
            RefreshGridVisi = Visibility.Collapsed;
            ShowDataGridVisi = Visibility.Visible;
            // The new rows replace the page that the header check box applied to, so it is
            // cleared.
            IsHeaderChecked = false;
        }
    }
}
