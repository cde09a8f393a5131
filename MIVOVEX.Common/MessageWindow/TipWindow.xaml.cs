/*
 * A draggable popup control that hosts caller-supplied content inside its contentView panel.
 * Showing and closing are handed to a TipWindowViewModel built with the title, the canvas, the
 * control itself and both callbacks. Dragging works on Canvas.Left and Canvas.Top: a left press
 * records the pointer and captures the mouse, each move adds the pointer's offset since the last
 * event, and release restores the cursor and opacity.
 */
using MIVOVEX.Common.Interface;
using MIVOVEX.Common.MessageWindow.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MIVOVEX.Common.MessageWindow
{
    /// <summary>
    /// TipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipWindow : UserControl, IMessageWindow
    {
        #region map zoom

        protected bool IsMove = false;//指示是否可以拖动
        protected Point movePoint;//用于保存上次位置

        #endregion map zoom

        private TipWindowViewModel model = null;
        private FrameworkElement uiContent = null;

        public TipWindow(string title, Canvas canvas, FrameworkElement uiContent, Action<bool> confirmCallBack, Action cancelCallBack)
        {
            InitializeComponent();
            model = new TipWindowViewModel(title, canvas, this, confirmCallBack, cancelCallBack);
            this.DataContext = model;
            this.uiContent = uiContent;
            // The hosted content is stretched to fill contentView in both directions.
            uiContent.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            uiContent.SetValue(VerticalAlignmentProperty, VerticalAlignment.Stretch);
            contentView.Children.Add(uiContent);
            this.MouseMove += TipWindow_MouseMove;
            this.MouseLeftButtonUp += TipWindow_MouseLeftButtonUp;
            this.MouseLeftButtonDown += TipWindow_MouseLeftButtonDown;
        }

        #region Move Canvas Item

        private void TipWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsMove = false;
            this.ReleaseMouseCapture();
            this.Cursor = null;
            this.Opacity = 1;
            movePoint.X = movePoint.Y = 0;
        }

        private void TipWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Positions are taken relative to the window root (GetPosition(null)), so the offsets
            // stay valid while the control itself moves.
            movePoint = e.GetPosition(null);//记录当前坐标位置
            this.CaptureMouse();//防止鼠标移动过快脱离控件，导致拖动功能失效
            this.Cursor = Cursors.Hand;
            IsMove = true;
        }

        private void TipWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsMove)
            {
                this.Opacity = 0.7;
                var y = e.GetPosition(null).Y - movePoint.Y;
                var x = e.GetPosition(null).X - movePoint.X;
                // Needs Canvas.Top and Canvas.Left already set, because unset they are NaN and the
                // sum stays NaN. Example: a press at (100,50) and a move to (110,45), with Top 200
                // and Left 300, give Top 195 and Left 310.
                var t = y + (double)this.GetValue(Canvas.TopProperty);//获取上一次的top再加上y，得到准确值
                var l = x + (double)this.GetValue(Canvas.LeftProperty);//获取上一次的left再加上x，得到准确值
                this.SetValue(Canvas.TopProperty, t);
                this.SetValue(Canvas.LeftProperty, l);
                // Resetting the reference point makes each move apply only the latest offset.
                movePoint = e.GetPosition(null);//记录当前的坐标位置
            }
        }

        #endregion Move Canvas Item

        public FrameworkElement UIContent
        {
            get { return uiContent; }
        }

        public void Close()
        {
            model.Close();
        }

        public void Show()
        {
            model.Show();
        }
    }
}
