/*
 * Dialog for adding a printer. Its view model gets the window and a callback taking a bool, which
 * it uses to report the result. The window can be dragged with the left mouse button, and the
 * printer-code box is focused on load.
 */
using MIVOVEX.Client.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// AddPrinterWin.xaml 的交互逻辑
    /// </summary>
    public partial class AddPrinterWin : BaseWindow
    {
        private AddPrinterWinViewModel model = null;
        public AddPrinterWin(Action<bool> callBack)
        {
            // The view model exists before InitializeComponent, but it becomes the DataContext
            // only afterwards.
            model = new AddPrinterWinViewModel(this, callBack);
            this.InitializeComponent();
            this.DataContext = model;
        }

        private void AddPrinterWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMoveWindow();
        }

        private void AddPrinterWin_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtPrinterCode.Focus();
        }
    }
}
