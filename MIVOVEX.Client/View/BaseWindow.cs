using System.Windows;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// 窗口基类（无边框窗口可拖动）
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// 拖动窗口（鼠标左键未按下时 DragMove 抛出异常，忽略）
        /// </summary>
        public void DragMoveWindow()
        {
            try
            {
                this.DragMove();
            }
            catch { }
        }
    }
}
