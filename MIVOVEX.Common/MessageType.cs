/*
 * Message kinds for login, agreement, password, wait overlay, view switching, guide steps, Scoket
 * online state, window size and invalid-page events.
 */
namespace MIVOVEX.Common
{
    public enum MessageType
    {
        AccountLogin,
        WeChatLogin,
        LoginSuccess,
        Agreement,
        ModifyPwd,
        ForgetPwd,
        ShowWaitGrid,
        HideWaitGrid,
        HostView,
        ExtView,
        CompleteGuide,
        StartGuide,
        SkipShowMain,
        GuideCancelSharePrinter,
        ShadowGrid,
        Scoket_Online,
        Scoket_Offline,
        ChangeWinSize,
        ShowInvalidPage,
        WxPrintSetEnd
    }
}
