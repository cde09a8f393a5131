using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 分机列表指引（FJListWinGuide）绑定视图处理：与添加打印机指引相同，下一步完成新手指引
    /// </summary>
    public class FJListWinGuideViewModel : AddPrinterGuideViewModel
    {
        /// <summary>
        /// win：此指引窗口（其 Owner 为新手指引主窗口）
        /// </summary>
        public FJListWinGuideViewModel(Window win)
            : base(win)
        {
        }
    }
}
