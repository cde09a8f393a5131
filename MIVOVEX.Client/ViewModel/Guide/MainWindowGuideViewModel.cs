/*
 * Holds the single bindable setting of the guide main window, the visibility of its shadow
 * overlay, and raises PropertyChanged on every set.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 新手指引主窗口（MainWindowGuide）绑定视图处理
    /// </summary>
    public class MainWindowGuideViewModel : ViewModelBase
    {
        #region Properties
        private Visibility shadowGridVisi;
        /// <summary>
        /// 遮罩层显示（开始指引后隐藏）
        /// </summary>
        public Visibility ShadowGridVisi
        {
            get { return shadowGridVisi; }
            set { shadowGridVisi = value; RaisePropertyChanged("ShadowGridVisi"); }
        }
        #endregion

        public MainWindowGuideViewModel()
        {
            // The overlay starts visible and stays that way until something sets ShadowGridVisi.
            ShadowGridVisi = Visibility.Visible;
        }
    }
}
