using MIVOVEX.Client.View.Guide;
using System.Windows;

namespace MIVOVEX.Client.ViewModel.Guide
{
    /// <summary>
    /// 分机打印机页面指引（ExtPrinterViewGuide）绑定视图处理：同主机页面指引，下一步为添加打印机指引
    /// </summary>
    public class ExtPrinterViewGuideViewModel : MainPrinterViewGuideViewModel
    {
        /// <summary>
        /// owner：新手指引主窗口
        /// </summary>
        public ExtPrinterViewGuideViewModel(Window owner)
            : base(owner, win => new AddPrinterGuide(win))
        {
        }
    }
}
