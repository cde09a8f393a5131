namespace MIVOVEX.Common
{
    /// <summary>
    /// 消息令牌（MessageManager 的 token）
    /// </summary>
    public static class ConstField
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public const string Main = "Main";

        /// <summary>
        /// 新手引导主窗口
        /// </summary>
        public const string MainGuide = "MainGuide";

        /// <summary>
        /// 主机打印机页的新手引导
        /// </summary>
        public const string MainPrintGuide = "MainPrintGuide";

        /// <summary>
        /// 分机打印机页的新手引导
        /// </summary>
        public const string ExtPrintGuide = "ExtPrintGuide";
    }
}
