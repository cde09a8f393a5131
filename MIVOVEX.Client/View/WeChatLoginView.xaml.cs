using MIVOVEX.Client.ViewModel;
using MIVOVEX.Common.Interface;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    /// <summary>
    /// Interaction logic for WeChatLoginView.xaml
    /// </summary>
    public partial class WeChatLoginView : UserControl, IArgeement
    {
        /// <summary>
        /// Login view that exposes the agreement flag from its view model to code that uses the
        /// IArgeement interface.
        /// </summary>
        private  WeChatLoginViewModel model = null;

        public WeChatLoginView()
        {
            InitializeComponent();
            model = new WeChatLoginViewModel();
            this.DataContext = model;
        }

        public bool isAgree
        {
            get
            {
                // Both the getter and the setter re-read DataContext. They rely on it still being
                // a WeChatLoginViewModel; otherwise model becomes null.
                model = (this.DataContext as WeChatLoginViewModel);
                return model.IsAgree;
            }
            set
            {
                model = (this.DataContext as WeChatLoginViewModel);
                model.IsAgree = value;
            }
        }
    }
}
