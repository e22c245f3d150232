/*
 * Backs the pairing start page, which AutoNavigator also guards on WaitStartConnect. Its one
 * command calls ConnectDevice(false), or opens the pairing guide when CanBluetoothConnect is
 * false.
 */
using Velromex.HpApp.Models;
using Velromex.HpApp.Views;
using Prism.Commands;
using Prism.Navigation;
using System.Windows.Input;
using AppResources = Velromex.HpApp.Resx.AppResource;

namespace Velromex.HpApp.ViewModels
{
    public class ConnectStartPairingPageViewModel : ViewModelBase
    {
        public ConnectStartPairingPageViewModel(INavigationService navigationService, IHpApp app)
            : base(navigationService)
        {
            _autoNavigator = new AutoNavigator(this, app, AppStatus.WaitStartConnect);

            NextCommand = new DelegateCommand(async () =>
            {
                if (app.CanBluetoothConnect)
                {
                    app.ConnectDevice(false);
                }
                else
                {
                    await NavigationService.NavigateAsync(nameof(PairingGuidePage));
                }
            });
        }

        public ICommand NextCommand { get; }


        /// <summary>
        /// Joins the two explanation strings with a line break, so one bound text shows them as two
        /// lines.
        /// </summary>
        public string Guide => AppResources.connect_explain_1 + '\n' + AppResources.connect_explain_2;


        private AutoNavigator _autoNavigator;
    }
}
