/*
 * Backs the pairing guide. It opens the OS Bluetooth settings on command and shows any exception
 * from that call as an alert. Status-driven navigation is handled by an AutoNavigator given
 * AppStatus.WaitStartConnect.
 */
using Velromex.HpApp.Models;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Windows.Input;

using Pcl = Xamarin.Forms.PlatformConfiguration;
using Target = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// ペアリング案内画面ViewModel
    /// </summary>
    public class PairingGuidePageViewModel : ViewModelBase
    {
        private AutoNavigator _autoNavigator;

        private IAppInfo _appInfo;

        /// <summary>
        /// Bluetooth設定画面を開くコマンド
        /// </summary>
        public ICommand OpenBluetoothSettingsCommand { get; }

        /// <summary>
        /// ペアリング案内画面ViewModel コンストラクタ
        /// </summary>
        public PairingGuidePageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppInfo appInfo,
            IAppService appService,
            IHpApp app)
            : base(navigationService)
        {
            _appInfo = appInfo;
            _autoNavigator = new AutoNavigator(this, app, AppStatus.WaitStartConnect);

            OpenBluetoothSettingsCommand = new DelegateCommand(() =>
            {
                try
                {
                    appService.OpenSettings(SettingsPage.Bluetooth);
                }
                catch (System.Exception ex)
                {
                    // The alert is not awaited, so the command finishes before the alert is
                    // dismissed; the alert title is the exception's full type name.
                    pageDialogService.DisplayAlertAsync(ex.GetType().FullName, ex.Message, "Close");
                }
            });
        }
    }
}
