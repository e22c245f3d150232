/*
 * Backs the main control page for a connected headphone. It resolves the device's info, product,
 * battery, control and playback services once at construction and exposes their values through
 * read-through properties. While the page is shown, it listens to each service's PropertyChanged
 * and re-raises the change under this view model's property names, including derived ones such as
 * ProductName, BatteryIcon and UpdateStatusText. Commands toggle a side menu, open the tutorial,
 * an external assistant app, the about page or an ANC help popup, set ANC, and disconnect. An
 * AutoNavigator leaves the page once the status is not Connected.
 */
using Velromex.Ble;
using Velromex.HpApp.Models;
using Velromex.HpApp.Resx;
using Velromex.HpApp.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using AppResources = Velromex.HpApp.Resx.AppResource;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// Plain data for a menu entry: a display title and the MenuItems value that MenuItemCommand
    /// switches on.
    /// </summary>
    public class MenuItem
    {
        public string Title { get; set; }

        public MenuItems Type { get; set; }
    }

    public class DeviceControlPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The key holds the product id in the high byte and the image id in the low byte; for
        /// example, 512 is 2 &lt;&lt; 8 | 0 and 513 is 2 &lt;&lt; 8 | 1, and both entries share one
        /// title image.
        /// </summary>
        private static readonly Dictionary< ushort, (string ProductImageName, string TitleImageName)> _productImages = new Dictionary<ushort, (string, string)>()
        {
            // MS9BN
            { 512, ( "product_ms9bn_black", "header_number_ms9bn") },
            { 513, ( "product_ms9bn_gold", "header_number_ms9bn") },
        };

        private AutoNavigator _autoNavigator;
        private IHpApp _app;
        private IAppInfo _appInfo;

        private bool _showMenu = false;

        public DeviceControlPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IHpApp app, IAppInfo appInfo, IAppService appService)
            : base(navigationService)
        {
            _app = app;
            _appInfo = appInfo;

            _autoNavigator = new AutoNavigator(this, app, AppStatus.Connected);

            // When BleDevice is null, ProductImage, TitleImage and all five service fields stay
            // null.
            if (app.BleDevice != null)
            {
                // For example, ProductId 2 and ImageId 1 give (2 << 8) | 1 = 513. A key missing
                // from the table leaves both images null.
                var productId = (ushort)((app.ProductInfo.ProductId << 8) | app.ProductInfo.ImageId);
                if (_productImages.TryGetValue(productId, out var imageNames))
                {
                    ProductImage = new FileImageSource()
                    {
                        File = imageNames.ProductImageName
                    };

                    TitleImage = new FileImageSource()
                    {
                        File = imageNames.TitleImageName
                    };
                }

                // Each out overload picks the service type from the field's declared interface.
                app.BleDevice.GetService(out _deviceInfoService);
                app.BleDevice.GetService(out _productInfoService);
                app.BleDevice.GetService(out _batteryService);
                app.BleDevice.GetService(out _hpControlService);
                app.BleDevice.GetService(out _playbackService);
            }

            ToggleMenuCommand = new DelegateCommand(() =>
            {
                ShowMenu = !ShowMenu;
            });

            MenuItemCommand = new Command<MenuItems>(async (item) =>
            {
                // The menu closes before the action runs, as in the disconnect and about commands.
                ShowMenu = false;
                // Any other MenuItems value only closes the menu.
                switch (item)
                {
                    case MenuItems.HowToUse:
                        await ShowTutorial();
                        break;

                    case MenuItems.GoogleAssistant:
                        await appService.OpenApp(ExternalApp.GoogleAssistant);
                        break;
                }
            });

            DisconnectCommand = new Command(async () =>
            {
                ShowMenu = false;

                // When CanBluetoothConnect is false, a guide page is shown instead of
                // disconnecting.
                if (_app.CanBluetoothConnect)
                {
                    await _app.Disconnect(true);
                }
                else
                {
                    await NavigationService.NavigateAsync("DisconnectGuidePage");
                }
            });

            AboutThisAppCommand = new Command(async () =>
            {
                ShowMenu = false;

                await NavigationService.NavigateAsync("AppNavigationPage/AboutThisAppPage", null, true);
            });

            AncCommand = new Command<AncStatus>((anc) =>
            {
                // Sends the request straight to the device; the bound AncStatus changes only when
                // the service raises its own change.
                _hpControlService.SetAnc(anc);
            });

            AncInfoCommand = new Command(async () =>
            {
                var popup = new HowToUsePopupPage();

                // Three blocks under the noise cancelling heading, in the order off, on,
                // hear-through.
                popup.SetMessage(
                    AppResources.control_noise_cancelling,
                    new HowToUsePopupBlock() { Title = AppResources.control_noise_cancelling_off, Description = AppResources.control_noise_cancelling_off_explain },
                    new HowToUsePopupBlock() { Title = AppResources.control_noise_cancelling_on,  Description = AppResources.control_noise_cancelling_on_explain  },
                    new HowToUsePopupBlock() { Title = AppResources.control_noise_cancelling_hearthrough,  Description = AppResources.control_noise_cancelling_hearthrough_explain  }
                    );

                await PopupNavigation.Instance.PushAsync(popup);
            });
        }

        /// <summary>
        /// Being async void, this override is not awaited by its caller, so the delay and the
        /// tutorial run after navigation has returned.
        /// </summary>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // Each of these five subscriptions is removed in OnNavigatedFrom, so the two lists
            // must stay in step.
            _deviceInfoService.PropertyChanged += deviceInfoService_PropertyChanged;
            _productInfoService.PropertyChanged += productInfoService_PropertyChanged;
            _batteryService.PropertyChanged += batteryService_PropertyChanged;
            _hpControlService.PropertyChanged += hpControlService_PropertyChanged;
            _playbackService.PropertyChanged += playbackService_PropertyChanged;

            base.OnNavigatedTo(parameters);

            if (_app.BleDevice != null)
            {
                // The tutorial opens automatically only when AddUsedDevice reports true for this
                // device id.
                if (await AppSettings.Current.AddUsedDevice(_app.BleDevice.Id))
                {
                    // 初回接続時は最初のアニメーションは止まって見えてしまうので、
                    // 表示開始から暫くしてからチュートリアルを表示する。
                    await Task.Delay(500);

                    // delay中に切断してしまっていた場合は表示しない。
                    if (_app.BleDevice != null)
                    {
                        await ShowTutorial();
                    }
                }
            }
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            _deviceInfoService.PropertyChanged -= deviceInfoService_PropertyChanged;
            _productInfoService.PropertyChanged -= productInfoService_PropertyChanged;
            _batteryService.PropertyChanged -= batteryService_PropertyChanged;
            _hpControlService.PropertyChanged -= hpControlService_PropertyChanged;
            _playbackService.PropertyChanged -= playbackService_PropertyChanged;
        }

        /// <summary>
        /// Back first closes an open menu and consumes the press; otherwise the default handling
        /// applies.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if( ShowMenu )
            {
                ShowMenu = false;
                return true;
            }

            return false;
        }

        private async Task ShowTutorial()
        {
            // Opens the tutorial modally inside its own navigation page; both the menu and the
            // first-connection path use it.
            await NavigationService.NavigateAsync("AppNavigationPage/HowToUseRootPage", null, true);
        }

        private void deviceInfoService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IDeviceInfoService.ModelName):
                    // ProductName combines brand and model, so a model change re-raises it too.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(ModelName)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductName)));
                    break;

                case nameof(IDeviceInfoService.ManufacturerName):
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(ManufacturerName)));
                    break;

                case nameof(IDeviceInfoService.SoftwareRevision):
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(SoftwareVersion)));
                    break;
            }
        }

        private void productInfoService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IProductInfoService.BrandName):
                    // ProductName also depends on the brand, so it is re-raised along with
                    // BrandName.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(BrandName)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductName)));
                    break;
            }
        }

        private void batteryService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IBatteryService.Level):
                    // Level drives three bound values, so all three are re-raised.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryLevel)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryLevelString)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(BatteryIcon)));
                    break;
            }
        }

        private void hpControlService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // These names match this class's pass-through properties, so the original event
                // args are re-raised unchanged.
                case nameof(IHpControlService.AncStatus):
                case nameof(IHpControlService.UpdateProgress):
                    OnPropertyChanged(e);
                    break;

                case nameof(IHpControlService.UpdateAvailable):
                    OnPropertyChanged(e);
                    // UpdateStatusText falls back to UpdateAvailable when no update is running or
                    // suspended.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateStatusText)));
                    break;

                case nameof(IHpControlService.UpdateStatus):
                    // Four bound values derive from UpdateStatus.
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateStatus)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Updating)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateSuspending)));
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdateStatusText)));
                    break;
            }
        }

        private void playbackService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IPlaybackService.Codec):
                    // Codec is a pass-through with the same name, so the event args are forwarded
                    // as they are.
                    OnPropertyChanged(e);
                    break;
            }

        }

        public bool ShowMenu
        {
            get => _showMenu;
            set => SetProperty(ref _showMenu, value);
        }

        public ICommand AboutThisAppCommand { get; }

        public ICommand ToggleMenuCommand { get; }

        public ICommand MenuItemCommand { get; }

        public ICommand DisconnectCommand { get; }

        public ICommand AncCommand { get; }

        public ICommand AncInfoCommand { get; }

        public ImageSource ProductImage { get; }

        public ImageSource TitleImage { get; }

        /// <summary>
        /// For example, brand "A" and model "B" give "A B"; a null part becomes empty, leaving a
        /// leading or trailing space.
        /// </summary>
        public string ProductName => $"{BrandName} {ModelName}";

        public string ModelName => _deviceInfoService.ModelName;

        public string ManufacturerName => _deviceInfoService.ManufacturerName;

        public string BrandName => _productInfoService.BrandName;

        public string SoftwareVersion => $"{AppResources.info_version} {_deviceInfoService.SoftwareRevision}";

        public ImageSource BatteryIcon
        {
            get
            {
                // A negative level means no reading and gives no icon.
                if (BatteryLevel < 0)
                    return null;

                return new FileImageSource()
                {
                    File = string.Format("cmn_battery_{0}", 1 + 7 * BatteryLevel / 101)
                };
            }
        }

        public int BatteryLevel => _batteryService.Level;

        public string BatteryLevelString
        {
            get
            {
                // Empty text for a negative level, matching the null icon.
                if (BatteryLevel < 0)
                    return "";

                return string.Format("{0}%", BatteryLevel);
            }
        }

        public AncStatus AncStatus => _hpControlService.AncStatus;

        public string Codec => _playbackService.Codec;

        public string AppVersion => _appInfo.Version;

        public bool UpdateAvailable => _hpControlService.UpdateAvailable;

        public UpdateStatus UpdateStatus => _hpControlService.UpdateStatus;

        /// <summary>
        /// Any status other than None counts as updating, Suspending included.
        /// </summary>
        public bool Updating => _hpControlService.UpdateStatus != UpdateStatus.None;

        public bool UpdateSuspending => (_hpControlService.UpdateStatus == UpdateStatus.Suspending);

        public string UpdateStatusText
        {
            get
            {
                // Updating and Suspending take precedence; any other status falls through to the
                // availability check, and an empty string is returned when no update is available.
                switch (_hpControlService.UpdateStatus)
                {
                    case UpdateStatus.Updating: return AppResources.update_updating;
                    case UpdateStatus.Suspending: return "Suspending";
                }

                if (_hpControlService.UpdateAvailable)
                    return "Update available";

                return "";
            }
        }

        public int UpdateProgress => _hpControlService.UpdateProgress;

        private IDeviceInfoService _deviceInfoService;
        private IProductInfoService _productInfoService;
        private IBatteryService _batteryService;
        private IHpControlService _hpControlService;
        private IPlaybackService _playbackService;
    }
}
