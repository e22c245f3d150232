/*
 * Backs the connection failed page, which is kept only while the app status is ConnectionFailed.
 * Retry calls RetryConnect, and any status change that follows is picked up by the AutoNavigator.
 */
using Velromex.HpApp.Models;
using Prism.Commands;
using Prism.Navigation;
using System.Windows.Input;

namespace Velromex.HpApp.ViewModels
{
    public class ConnectionFailedPageViewModel : ViewModelBase
    {
        public ConnectionFailedPageViewModel(INavigationService navigationService, IHpApp app)
            : base(navigationService)
        {
            _autoNavigator = new AutoNavigator(this, app, AppStatus.ConnectionFailed);

            RetryCommand = new DelegateCommand(() =>
            {
                app.RetryConnect();
            });
        }

        public ICommand RetryCommand { get; }

        private AutoNavigator _autoNavigator;
    }
}
