/*
 * Backs the host printer page guide step. Its tip starts hidden, and NextCommand hides the tip and
 * opens the next guide window. The public constructor uses FJListWinGuide as the next window; the
 * protected constructor lets derived steps supply another factory.
 */
using GalaSoft.MvvmLight.Command;
using MIVOVEX.Client.View.Guide;
using System;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 主机打印机页面指引（MainPrinterViewGuide）绑定视图处理
    /// </summary>
    public class MainPrinterViewGuideViewModel : BaseViewModel
    {
        #region Properties
        private Visibility guideTipVisi;
        /// <summary>
        /// 指引提示显示
        /// </summary>
        public Visibility GuideTipVisi
        {
            get { return guideTipVisi; }
            set { guideTipVisi = value; RaisePropertyChanged("GuideTipVisi"); }
        }
        /// <summary>
        /// 下一步：分机列表指引（分机为添加打印机指引）
        /// </summary>
        public RelayCommand NextCommand { get; private set; }
        #endregion

        /// <summary>
        /// owner：新手指引主窗口
        /// </summary>
        public MainPrinterViewGuideViewModel(Window owner)
            : this(owner, win => new FJListWinGuide(win))
        {
        }

        /// <summary>
        /// owner：新手指引主窗口；next：下一步的指引窗口
        /// </summary>
        protected MainPrinterViewGuideViewModel(Window owner, Func<Window, Window> next)
            : base(owner)
        {
            // Starts hidden; the constructor never shows it, so GuideTipVisi must be set from
            // outside.
            GuideTipVisi = Visibility.Collapsed;
            // 命令捕获了构造参数（闭包），须 keepTargetAlive（见 TipBaseViewModel）
            NextCommand = new RelayCommand(() =>
            {
                GuideTipVisi = Visibility.Collapsed;
                // next receives mainWin, the window handed to the base constructor. The shown
                // factories build a new window on every run of the command.
                next(mainWin).Show();
            }, true);
        }
    }
}
