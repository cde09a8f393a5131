/*
 * A draggable window that binds to an EditNameWinViewModel built from upid, spid and the callback
 * the caller supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MIVOVEX.Client.ViewModel;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// EditNameWin.xaml 的交互逻辑
    /// </summary>
    public partial class EditNameWin : BaseWindow
    {
        EditNameWinViewModel model = null;
        public EditNameWin(string upid, string spid, Action callback)
        {
            // DataContext is set before InitializeComponent, so bindings have their source as soon
            // as the controls are built.
            model = new EditNameWinViewModel(this, upid, spid,callback);
           
            this.DataContext = model;

            InitializeComponent();
        }

        /// <summary>
        /// Selects all of txtName's text and focuses it, so typing replaces the current value.
        /// </summary>
        private void EditNameWin_Loaded(object sender, RoutedEventArgs e)
        {
            txtName.SelectionStart = txtName.Text.Length;
            txtName.SelectAll();
            txtName.Focus();
        }

        private void EditNameWin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMoveWindow();
        }
    }
}
