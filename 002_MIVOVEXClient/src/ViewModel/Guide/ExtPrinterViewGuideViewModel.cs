using GalaSoft.MvvmLight.Command;
using MIVOVEX.Client.View.Guide;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 分机打印机页面指引（ExtPrinterViewGuide）绑定视图处理
    /// </summary>
    public class ExtPrinterViewGuideViewModel : BaseViewModel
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
        /// 下一步：添加打印机指引
        /// </summary>
        public RelayCommand NextCommand { get; private set; }
        #endregion

        /// <summary>
        /// owner：新手指引主窗口
        /// </summary>
        public ExtPrinterViewGuideViewModel(Window owner)
            : base(owner)
        {
            GuideTipVisi = Visibility.Collapsed;
            NextCommand = new RelayCommand(() =>
            {
                GuideTipVisi = Visibility.Collapsed;
                new AddPrinterGuide(mainWin).Show();
            });
        }
    }
}
