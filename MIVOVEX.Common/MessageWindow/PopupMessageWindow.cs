/*
 * Keeps a static stack of popped-up message windows, where the last list entry is the topmost;
 * RemoveLastItem pops that entry.
 */
using System.Collections.Generic;
using MIVOVEX.Common.Interface;

namespace MIVOVEX.Common.MessageWindow
{
    /// <summary>
    /// 在应用画布（InitAppCanvas）上弹出的消息窗口，按弹出顺序管理
    /// </summary>
    public static class PopupMessageWindow
    {
        /// <summary>
        /// 已弹出的消息窗口，最后一个在最上层
        /// </summary>
        private static readonly List<IMessageWindow> items = new List<IMessageWindow>();

        /// <summary>
        /// 移除最上层的消息窗口（窗口关闭时调用）
        /// </summary>
        public static void RemoveLastItem()
        {
            // With no popups recorded, the call does nothing instead of throwing.
            if (items.Count > 0)
            {
                items.RemoveAt(items.Count - 1);
            }
        }
    }
}
