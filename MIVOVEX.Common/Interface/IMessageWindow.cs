/*
 * Contract for popups that can be shown, closed and expose hosted content.
 */
using System.Windows;

namespace MIVOVEX.Common.Interface
{
    public interface IMessageWindow
    {
        void Show();

        void Close();

        FrameworkElement UIContent { get; }

    }
}
