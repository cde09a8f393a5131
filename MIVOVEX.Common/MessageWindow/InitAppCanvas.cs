using System.Windows.Controls;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 应用画布：当前窗口用于弹出消息窗口（PopupMessageWindow / TipWindow）的覆盖层
    /// </summary>
    public static class InitAppCanvas
    {
        /// <summary>
        /// 当前的应用画布，第一个子元素为页面内容（弹窗时作为模糊背景）
        /// </summary>
        public static Canvas AppCanvas { get; private set; }

        /// <summary>
        /// 设置应用画布（窗口创建时调用）
        /// </summary>
        /// <param name="canvas">窗口的画布</param>
        public static void Init(Canvas canvas)
        {
            AppCanvas = canvas;
        }
    }
}
