/*
 * Host-role variant of the user-settings view model. After the base class initializes, it shows
 * the buy button only for buymethod 2 or 0. After the base commands are registered, it assigns
 * commands that link a new account, buy printers or open charging.
 */
using MIVOVEX.Client.View;
using MIVOVEX.Common;
using MIVOVEX.Client.Helper;
using MIVOVEX.Entity.Enum;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows;

namespace MIVOVEX.Client.ViewModel
{
    public class MainUserSettingWinViewModel : BaseUserSettingViewModel
    {
        public MainUserSettingWinViewModel(Window win)
            : base(win)
        {
        }

        protected override void InitBaseInfo()
        {
            base.InitBaseInfo();
            // Needs AppDataCache.UserInfo to be set; any buymethod other than 0 or 2 hides the
            // button.
            if (AppDataCache.UserInfo.buymethod == 2 || AppDataCache.UserInfo.buymethod == 0)
            {
                BuyBtnVisi = Visibility.Visible;
            }
            else
            {
                BuyBtnVisi = Visibility.Collapsed;
            }
        }
        protected override void RegisterCommand()
        {
            // The base registers first, so the three assignments below replace any values the base
            // gave these commands.
            base.RegisterCommand();
            CorrelateNewAccountCommand = new RelayCommand(() => { CorrelateNewAccountWin win = new CorrelateNewAccountWin(); win.ShowDialog(); });

            BuyPrinterCommand = new RelayCommand(() => { RedirectWebHelper.BuyPrinter(); });

            ChargeCommand = new RelayCommand(() => { RedirectWebHelper.OpenCharge(); });
        }
    }
}
