/*
 * Backs the no-permission page. Its one command asks the app to request permission again, while an
 * AutoNavigator given AppStatus.NoPermission handles status-driven navigation.
 */
using Velromex.HpApp.Models;
using Prism.Commands;
using Prism.Navigation;
using System.Windows.Input;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// 権限なし画面ViewModel
    /// </summary>
    public class NoPermissionPageViewModel : ViewModelBase
    {
        private AutoNavigator _autoNavigator;

        /// <summary>
        /// 許可を求めるコマンド
        /// </summary>
        public ICommand RequestPermissionCommand { get; }

        /// <summary>
        /// 権限なし画面ViewModel コンストラクタ
        /// </summary>
        public NoPermissionPageViewModel(INavigationService navigationService, IHpApp app) : base(navigationService)
        {
            _autoNavigator = new AutoNavigator(this, app, AppStatus.NoPermission);

            // The async lambda becomes an async void Action, so Execute returns before the
            // permission request completes.
            RequestPermissionCommand = new DelegateCommand(async () => { await app.RequestPermission(); });
        }
    }
}
