/*
 * Presents content as a modal layer on a Canvas. Show adds a blurred copy of the canvas's first
 * child behind the centered content. Confirm or Cancel removes both, calls
 * PopupMessageWindow.RemoveLastItem, then runs the matching callback. A static Z-index counter
 * shared by all instances keeps later popups above earlier ones.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace MIVOVEX.Common.MessageWindow.ViewModel
{
    public class BaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Each Show gives its backdrop and content the current value and then increments it, so
        /// the first popup uses 999 for both and the next uses 1000.
        /// </summary>
        private static int zindex = 999;

        private Rectangle rect = null;

        public RelayCommand<object> ConfirmCommand { get; private set; }

        public RelayCommand<object> CancelCommand { get; private set; }

        private Action cancelCallBack;
        private Action<bool> confirmCallBack;
        protected Canvas mainCanvas;

        protected FrameworkElement uiContent;

        public BaseViewModel(Canvas canvas, FrameworkElement uiContent,
            Action<bool> confirmCallBack, Action cancelCallBack)
        {
            mainCanvas = canvas;
            this.uiContent = uiContent;
            this.confirmCallBack = confirmCallBack;
            this.cancelCallBack = cancelCallBack;
            RegisterCommand();
        }

        private void RegisterCommand()
        {
            // Confirm does the same removal as Close but calls confirmCallBack with true instead
            // of cancelCallBack, and it does not go through the virtual Close.
            ConfirmCommand = new RelayCommand<object>((arg) =>
            {
                mainCanvas.Children.Remove(rect);
                mainCanvas.Children.Remove(uiContent);
                PopupMessageWindow.RemoveLastItem();
                confirmCallBack?.Invoke(true);
            });
            CancelCommand = new RelayCommand<object>((arg) =>
            {
                Close();
            });
        }

        public virtual void Show()
        {
            var brush = new VisualBrush();
            // Needs at least one child on the canvas; that first child is what appears blurred
            // behind the popup.
            brush.Visual = mainCanvas.Children[0];
            brush.Stretch = Stretch.Uniform;
            rect = new Rectangle();
            rect.Width = mainCanvas.ActualWidth;
            rect.Height = mainCanvas.ActualHeight;
            rect.SetValue(Panel.ZIndexProperty, zindex);
            rect.Fill = brush;
            rect.Effect = new BlurEffect()
            {
                Radius = 5,
                RenderingBias = RenderingBias.Performance
            };
            mainCanvas.Children.Add(rect);
            // Example: a 1200x800 canvas with 400x300 content gives left 400 and top 250. Content
            // without a positive Height, such as auto height (NaN), gets top 100 instead.
            var left = mainCanvas.ActualWidth / 2 - uiContent.Width / 2;
            var top = mainCanvas.ActualHeight / 2 - uiContent.Height / 2;
            if (!(uiContent.Height > 0))
            {
                top = (mainCanvas.ActualHeight) / 2 - 300;
            }
            uiContent.SetValue(Canvas.LeftProperty, left);
            uiContent.SetValue(Canvas.TopProperty, top);
            uiContent.SetValue(Panel.ZIndexProperty, zindex++);
            mainCanvas.Children.Add(uiContent);
        }

        public virtual void Close()
        {
            mainCanvas.Children.Remove(rect);
            mainCanvas.Children.Remove(uiContent);
            PopupMessageWindow.RemoveLastItem();
            cancelCallBack?.Invoke();
        }
    }
}
