using GalaSoft.MvvmLight.Command;
using MIVOVEX.Client.View.Guide;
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
        /// 下一步：分机列表指引
        /// </summary>
        public RelayCommand NextCommand { get; private set; }
        #endregion

        /// <summary>
        /// owner：新手指引主窗口
        /// </summary>
        public MainPrinterViewGuideViewModel(Window owner)
            : base(owner)
        {
            GuideTipVisi = Visibility.Collapsed;
            NextCommand = new RelayCommand(() =>
            {
                GuideTipVisi = Visibility.Collapsed;
                new FJListWinGuide(mainWin).Show();
            });
        }
    }
}
