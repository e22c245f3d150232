/*
 * Backs the progress page shown while connecting or disconnecting. AutoNavigator leaves the page
 * once the status is neither Connecting nor Disconnecting. Title and Status follow the app's
 * ConnectStatus and are recomputed when navigation begins, when it completes, and on every
 * ConnectStatusChanged while the page is shown. The back button cancels a connection in progress.
 */
using Velromex.HpApp.Models;
using Prism.Navigation;
using AppResources = Velromex.HpApp.Resx.AppResource;

namespace Velromex.HpApp.ViewModels
{
    public class ConnectStatusPageViewModel : ViewModelBase
    {
        public ConnectStatusPageViewModel(INavigationService navigationService, IHpApp app)
            : base(navigationService)
        {
            // The predicate accepts two statuses, so a switch between them keeps the page and any
            // other status leaves it.
            _autoNavigator = new AutoNavigator(this, app, (s) => (s == AppStatus.Connecting || s == AppStatus.Disconnecting));
            _app = app;
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            // Sets the texts before the page appears by calling the event handler directly with
            // empty args.
            OnAppConnectStatusChanged(_app, System.EventArgs.Empty);
            base.OnNavigatingTo(parameters);
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            OnAppConnectStatusChanged(_app, System.EventArgs.Empty);
            // This subscription is balanced by the removal in OnNavigatedFrom.
            _app.ConnectStatusChanged += OnAppConnectStatusChanged;
            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _app.ConnectStatusChanged -= OnAppConnectStatusChanged;
        }

        public override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page stays while the cancel moves
            // the status on; during Disconnecting the press gets the default handling.
            if (_app.Status == AppStatus.Connecting)
            {
                _app.CancelConnect();
                return true;
            }

            return false;
        }

        private void OnAppConnectStatusChanged(object sender, System.EventArgs e)
        {
            // ConnectStatus values without a case leave Title and Status unchanged; Disconnecting
            // uses a different title resource from the connect cases.
            switch (_app.ConnectStatus)
            {
                case ConnectStatus.Pairing:
                    {
                        Title = AppResources.connect_title;
                        Status = AppResources.connect_pairing;
                    }
                    break;

                case ConnectStatus.ConnectingToPaired:
                case ConnectStatus.Connecting:
                    {
                        Title = AppResources.connect_title;
                        Status = AppResources.connect_connecting;
                    }
                    break;

                case ConnectStatus.Connected:
                    {
                        Title = AppResources.connect_title;
                        Status = AppResources.connect_finish_connect;
                    }
                    break;

                case ConnectStatus.Disconnecting:
                    {
                        Title = AppResources.sidedrawer_connect_device;
                        Status = AppResources.disconnect_disconnecting;
                    }
                    break;
            }
        }

        public string Status
        {
            get => _status;
            // The private setter means only the connect-status handler changes this text.
            private set => SetProperty(ref _status, value);
        }

        private AutoNavigator _autoNavigator;
        private IHpApp _app;

        private string _status;
    }
}
