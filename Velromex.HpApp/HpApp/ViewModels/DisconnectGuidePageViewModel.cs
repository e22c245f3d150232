/*
 * Backs the page shown after the Bluetooth link drops. It formats the explanation text from the
 * device type and the connected model's name, and offers a command that opens the OS Bluetooth
 * settings. Status-driven navigation is handed to an AutoNavigator whose predicate matches
 * AppStatus.Connected.
 */
using Velromex.HpApp.Models;
using Velromex.HpApp.Resx;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Windows.Input;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// Bluetooth切断完了通知画面ViewModel
    /// </summary>
    public class DisconnectGuidePageViewModel : ViewModelBase
    {
        private AutoNavigator _autoNavigator;

        private IAppInfo _appInfo;

        /// <summary>
        /// This stays null when the device exposes no device-info service; string.Format then
        /// inserts an empty string in its place.
        /// </summary>
        private string _modelName;

        /// <summary>
        /// Bluetooth切断完了通知画面一の説明文
        /// </summary>
        public string DisconnectExplain1 => AppResource.disconnect_explain_1;

        /// <summary>
        /// Bluetooth切断完了通知画面二の説明文
        /// </summary>
        public string DisconnectExplain2 => string.Format(AppResource.disconnect_explain_2, _appInfo.DeviceType, _modelName);

        /// <summary>
        /// Bluetooth設定画面を開くコマンド
        /// </summary>
        public ICommand OpenBluetoothSettingsCommand { get; }

        /// <summary>
        /// Bluetooth切断完了通知画面ViewModel コンストラクタ
        /// </summary>
        public DisconnectGuidePageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IAppService appService,
            IAppInfo appInfo,
            IHpApp app
        )
        : base(navigationService)
        {
            _appInfo = appInfo;

            _autoNavigator = new AutoNavigator(
                this, app, s => s == AppStatus.Connected);

            // The model name is read once, at construction, so a later change is not reflected in
            // DisconnectExplain2.
            if (app.BleDevice.GetService(out Ble.IDeviceInfoService deviceInfoService))
            {
                _modelName = deviceInfoService.ModelName;
            }

            OpenBluetoothSettingsCommand = new DelegateCommand(() =>
            {
                try
                {
                    appService.OpenSettings(SettingsPage.Bluetooth);
                }
                catch (System.Exception ex)
                {
                    // The dialog task is not awaited, so the command returns before the alert is
                    // closed; the alert title is the exception's full type name.
                    pageDialogService.DisplayAlertAsync(ex.GetType().FullName, ex.Message, "Close");
                }
            });
        }
    }
}
