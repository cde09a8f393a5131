/*
 * Shows the client's modal message dialogs from any thread. Each method builds a view model for
 * one dialog style and wraps it in a TipWin window, or in a TipWinGuide with an owner for the
 * guide, then calls ShowDialog inside CheckBeginInvokeOnUI. From a worker thread this queues the
 * dialog and returns at once; on the UI thread it runs inline, so the caller waits until the
 * dialog closes. The callback and cancelback actions are only passed to the view models, which
 * decide when they run.
 */
using MIVOVEX.Client.ViewModel;
using GalaSoft.MvvmLight.Threading;
using System;
using MIVOVEX.Client.View;
using System.Windows;
using MIVOVEX.Client.View.Guide;

namespace MIVOVEX.Client.Helper
{
    public static class TipWinHelper
    {
        #region 弹窗消息管理
        /// <summary>
        ///确认弹窗（无内容部分）
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tipMsg"></param>
        public static void ConfirmWin(string title, string tipMsg, bool isShowCloseButton = true, Action callback = null)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var viewmodel = new TipConfirmViewModel(title, tipMsg, isShowCloseButton, callback);
                var win = new TipWin(viewmodel);
                win.ShowDialog();
            });
        }

        /// <summary>
        ///无按钮弹窗（无内容部分,倒计时功能）
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tipMsg"></param>
        public static void NoneButton(string title, string tipMsg,int time, bool isShowCloseButton = true)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var viewmodel = new TipNoneViewModel(title, tipMsg, isShowCloseButton);
                var win = new TipWin(viewmodel);
                // The timer is created inside the UI-thread delegate so that its tick runs on the
                // UI thread. It is started before ShowDialog because ShowDialog does not return
                // until the window closes. With time 3000 the window closes itself after 3
                // seconds; a time of 0 becomes 2000 ms inside TimerHelper.
                var timer = new TimerHelper(() =>
                {
                    win.Close();
                }, time,true);
                timer.StartDispatcherTimer();
                win.ShowDialog();
            });
        }

        /// <summary>
        /// 弹窗
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tipMsg"></param>
        public static void TipWin(string title, string tipMsg, bool isShowCloseButton = true, Action callback = null, Action cancelback = null)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var viewmodel = new TipViewModel(title, tipMsg, isShowCloseButton, callback, cancelback);
                // Inside this method, TipWin in a new expression names the window type, not this
                // method.
                var win = new TipWin(viewmodel);
                win.ShowDialog();
            });
        }

        /// <summary>
        /// 自定义按钮文字
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tipMsg"></param>
        /// <param name="confirmContent"></param>
        /// <param name="isShowConfirmBtn"></param>
        /// <param name="cancelContent"></param>
        /// <param name="isShowCancelBtn"></param>
        /// <param name="isShowCloseButton"></param>
        /// <param name="callback"></param>
        /// <param name="cancelback"></param>
        public static void CustomerWin(string title, string tipMsg,
            string confirmContent, bool isShowConfirmBtn,
            string cancelContent, bool isShowCancelBtn,
            bool isShowCloseButton = true,
            Action callback = null, Action cancelback = null)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The caption and visibility of both buttons are passed straight to
                // TipBaseViewModel.
                var viewmodel = new TipBaseViewModel(title, tipMsg, confirmContent, isShowConfirmBtn, cancelContent, isShowCancelBtn, isShowCloseButton, callback, cancelback);
                var win = new TipWin(viewmodel);
                win.ShowDialog();
            });
        }

        /// <summary>
        /// 新手指引窗口
        /// </summary>
        /// <param name="title"></param>
        /// <param name="tipMsg"></param>
        /// <param name="confirmContent"></param>
        /// <param name="isShowConfirmBtn"></param>
        /// <param name="cancelContent"></param>
        /// <param name="isShowCancelBtn"></param>
        /// <param name="isShowCloseButton"></param>
        /// <param name="callback"></param>
        /// <param name="cancelback"></param>
        public static void CustomerWinGuide(Window owner,string title, string tipMsg,string guideMsg,
            string confirmContent, bool isShowConfirmBtn,
            string cancelContent, bool isShowCancelBtn,
            bool isShowCloseButton = true,
            Action callback = null, Action cancelback = null)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var viewmodel = new TipWinGuideViewModel(title, tipMsg, guideMsg,confirmContent, isShowConfirmBtn, cancelContent, isShowCancelBtn, isShowCloseButton, callback, cancelback);
                // Unlike the other variants, the guide window receives an owner window along with
                // its view model.
                var win = new TipWinGuide(viewmodel,owner);
                win.ShowDialog();
            });
        }
        #endregion
    }
}
