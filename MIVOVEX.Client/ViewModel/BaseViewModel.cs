using System.Windows;
using GalaSoft.MvvmLight;

namespace MIVOVEX.Client.ViewModel {
    /// <summary>
    /// 基类
    /// </summary>
    public class BaseViewModel : ViewModelBase {

        /// <summary>
        /// 主窗口
        /// </summary>
        public Window mainWin = null;

        /// <summary>
        /// 构造基类
        /// </summary>
        /// <param name="win">主窗口</param>
        protected BaseViewModel(Window win) {
            mainWin = win;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        protected virtual void CloseWindow() {
            // A view model built without a window ignores the close request.
            if (mainWin != null) {
                mainWin.Close();
            }
        }
    }
}
