/*
 * Backs the about-this-device screen, which shows the connected device's model name and firmware
 * revision from its device info service. An AppStatusWatcher goes back as soon as the app status
 * is not Connected, either when the page is shown or later. ModelName and Version are re-read when
 * navigation begins, when it completes, and on every PropertyChanged from the service while the
 * page is shown. Items is built once from the values present at construction and is not refreshed.
 */
using Velromex.Ble;
using Velromex.HpApp.Models;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using AppResources = Velromex.HpApp.Resx.AppResource;

namespace Velromex.HpApp.ViewModels
{
    public class AboutThisDevicePageViewModel : ViewModelBase
    {
        public AboutThisDevicePageViewModel(INavigationService navigationService, IHpApp app)
            : base(navigationService)
        {
            _app = app;
            _navigationService = navigationService;
            // Needs app.BleDevice to be non-null at construction; the service is resolved once and
            // kept for the life of the view model.
            _deviceInfoService = app.BleDevice.GetService<IDeviceInfoService>();

            // Kept in a field so the watcher lives as long as this view model; it hooks this
            // instance's NavigatedTo and NavigatedFrom events.
            _appStatusWatcher = new AppStatusWatcher(this, app, AppStatus.Connected, async () => await navigationService.GoBackAsync(null, true) );

            Items = new object[]
            {
                new HeaderItem()
                {
                    Text = _deviceInfoService.ModelName
                },
                new TitleAndTextItem()
                {
                    Title = AppResources.info_version,
                    Text = _deviceInfoService.FirmwareRevision
                }
            };

            CloseCommand = new DelegateCommand(async () =>
            {
                await navigationService.GoBackAsync(null, true);
            });
        }

        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            // Fills the bound properties before the page appears, so it does not first show empty
            // values.
            updateInfo();
            base.OnNavigatingTo(parameters);
        }

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            updateInfo();

            // Subscribed only while the page is shown and removed in OnNavigatedFrom; a second
            // OnNavigatedTo without a matching OnNavigatedFrom would add the handler twice.
            _deviceInfoService.PropertyChanged += deviceInfoService_PropertyChanged;

            base.OnNavigatedTo(parameters);
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            _deviceInfoService.PropertyChanged -= deviceInfoService_PropertyChanged;
        }

        private void deviceInfoService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change, whatever its name, re-reads both values.
            updateInfo();
        }

        private void updateInfo()
        {
            ModelName = _deviceInfoService.ModelName;
            Version = _deviceInfoService.FirmwareRevision;
        }
       
        public ICommand CloseCommand { get; }

        public IReadOnlyList<object> Items { get; }

        public string ModelName
        {
            get => _modelName;
            set => SetProperty(ref _modelName, value);
        }

        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        private AppStatusWatcher _appStatusWatcher;
        private IHpApp _app;
        private INavigationService _navigationService;

        private IDeviceInfoService _deviceInfoService;

        private string _modelName;
        private string _version;
    }
}
