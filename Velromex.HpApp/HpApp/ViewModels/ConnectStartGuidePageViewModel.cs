/*
 * Backs the first connection guide page, which stays only while the app status is
 * WaitStartConnect; for any other status its AutoNavigator hands control back to the app. Its
 * commands open the about page modally, connect to an already paired device, or move on to the
 * pairing start page.
 */
using Velromex.HpApp.Models;
using Velromex.HpApp.Views;
using Prism.Commands;
using Prism.Navigation;
using System.Windows.Input;

namespace Velromex.HpApp.ViewModels
{
    public class ConnectStartGuidePageViewModel : ViewModelBase
    {
        public ConnectStartGuidePageViewModel(INavigationService navigationService, IHpApp app)
            : base(navigationService)
        {
            _autoNavigator = new AutoNavigator(this, app, AppStatus.WaitStartConnect);

            AboutThisAppCommand = new DelegateCommand(async () =>
            {
                // The modal flag and the AppNavigationPage prefix open the about page inside its
                // own navigation page.
                await navigationService.NavigateAsync("AppNavigationPage/AboutThisAppPage", null, true);
            });

            ConnectToPairedDeviceCommand = new DelegateCommand(async () =>
            {
                // When CanBluetoothConnect is false, the pairing guide is shown instead; this page
                // passes true to ConnectDevice, while the pairing start page passes false.
                if (app.CanBluetoothConnect)
                {
                    app.ConnectDevice(true);
                }
                else
                {
                    await NavigationService.NavigateAsync(nameof(PairingGuidePage));
                }
            });

            NextCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateAsync(nameof(ConnectStartPairingPage));
            });
        }

        public ICommand AboutThisAppCommand { get; }

        public ICommand ConnectToPairedDeviceCommand { get; }

        public ICommand NextCommand { get;  }


        private AutoNavigator _autoNavigator;
    }
}
