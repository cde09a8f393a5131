/*
 * Holds a tip window's title, passing the canvas, content and confirm and cancel callbacks to the
 * base view model and notifying on every title change.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace MIVOVEX.Common.MessageWindow.ViewModel
{
    public class TipWindowViewModel : BaseViewModel
    {
        public TipWindowViewModel(string title, Canvas canvas, FrameworkElement uiContent, Action<bool> confirmCallBack, Action cancelCallBack) : base(canvas,uiContent, confirmCallBack, cancelCallBack)
        {
            Title = title;
        }
        string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                // Raised on every set, with no check that the value actually changed.
                RaisePropertyChanged("Title");
            }
        }
    }
}
