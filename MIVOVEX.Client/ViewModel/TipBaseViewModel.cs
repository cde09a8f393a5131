/*
 * Shared view model for the tip popups. It takes the title, texts and three show flags, turns the
 * flags into Visibility values, and builds confirm, cancel and close commands. Confirm and cancel
 * close the window and then run their optional callbacks; close only closes the window. The three
 * subclasses fix the button texts to 确定 and 取消, and they differ only in which buttons show and
 * which callbacks they pass.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace MIVOVEX.Client.ViewModel
{
    /// <summary>
    /// 提示弹窗（TipWin）绑定视图处理
    /// </summary>
    public class TipBaseViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 提示内容
        /// </summary>
        public string TipMsg { get; set; }
        /// <summary>
        /// 确定按钮文字
        /// </summary>
        public string ConfirmContent { get; set; }
        /// <summary>
        /// 取消按钮文字
        /// </summary>
        public string CancelContent { get; set; }
        /// <summary>
        /// 确定按钮是否显示
        /// </summary>
        public Visibility ConfirmVisi { get; set; }
        /// <summary>
        /// 取消按钮是否显示
        /// </summary>
        public Visibility CancelVisi { get; set; }
        /// <summary>
        /// 关闭按钮是否显示
        /// </summary>
        public Visibility CloseVisi { get; set; }
        /// <summary>
        /// 确定命令：关闭窗口后执行确定回调
        /// </summary>
        public RelayCommand ConfirmCommand { get; private set; }
        /// <summary>
        /// 取消命令（取消按钮）：关闭窗口后执行取消回调
        /// </summary>
        public RelayCommand CancelCommand { get; private set; }
        /// <summary>
        /// 关闭命令（关闭按钮）：只关闭窗口
        /// </summary>
        public RelayCommand CloseCommand { get; private set; }
        #endregion

        /// <summary>
        /// 构造提示弹窗
        /// </summary>
        public TipBaseViewModel(string title, string tipMsg, string confirmContent, bool isShowConfirmBtn, string cancelContent, bool isShowCancelBtn, bool isShowCloseButton, Action callback, Action cancelback)
            : base(null)
        {
            // These are plain auto-properties with no change notification, so they must be set
            // here, before the view binds to them.
            Title = title;
            TipMsg = tipMsg;
            ConfirmContent = confirmContent;
            CancelContent = cancelContent;
            // true maps to Visible and false to Collapsed, so a hidden button also takes up no
            // layout space.
            ConfirmVisi = isShowConfirmBtn ? Visibility.Visible : Visibility.Collapsed;
            CancelVisi = isShowCancelBtn ? Visibility.Visible : Visibility.Collapsed;
            CloseVisi = isShowCloseButton ? Visibility.Visible : Visibility.Collapsed;
            // 命令捕获了回调参数（闭包），RelayCommand 默认只弱引用闭包，须 keepTargetAlive，否则回收后按钮无反应
            ConfirmCommand = new RelayCommand(() => { CloseWindow(); callback?.Invoke(); }, true);
            // The callback runs after CloseWindow; when it is null, the command only closes the
            // window.
            CancelCommand = new RelayCommand(() => { CloseWindow(); cancelback?.Invoke(); }, true);
            // Bound to this instance's own method, so no callback is involved.
            CloseCommand = new RelayCommand(CloseWindow);
        }
    }

    /// <summary>
    /// 确认弹窗（只有确定按钮）
    /// </summary>
    public class TipConfirmViewModel : TipBaseViewModel
    {
        /// <summary>
        /// Shows only the confirm button; the cancel text is set but hidden, and cancelback is
        /// null.
        /// </summary>
        public TipConfirmViewModel(string title, string tipMsg, bool isShowCloseButton, Action callback)
            : base(title, tipMsg, "确定", true, "取消", false, isShowCloseButton, callback, null) { }
    }

    /// <summary>
    /// 无按钮弹窗
    /// </summary>
    public class TipNoneViewModel : TipBaseViewModel
    {
        /// <summary>
        /// Shows neither button and passes no callbacks; only the close button, when
        /// isShowCloseButton is true, has a command here.
        /// </summary>
        public TipNoneViewModel(string title, string tipMsg, bool isShowCloseButton)
            : base(title, tipMsg, "确定", false, "取消", false, isShowCloseButton, null, null) { }
    }

    /// <summary>
    /// 确定/取消弹窗
    /// </summary>
    public class TipViewModel : TipBaseViewModel
    {
        /// <summary>
        /// Shows both buttons; either callback may be null.
        /// </summary>
        public TipViewModel(string title, string tipMsg, bool isShowCloseButton, Action callback, Action cancelback)
            : base(title, tipMsg, "确定", true, "取消", true, isShowCloseButton, callback, cancelback) { }
    }
}
