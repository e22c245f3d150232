/*
 * Bootstraps the Prism application: it registers every navigable page and the shared services in
 * the DryIoc container, then sets up colors, XAML and the UI culture, resolves the IHpApp
 * singleton and opens StartupPage. On iOS and Android it takes the device culture, or falls back
 * to "en" when the resources have nothing for it. Resume and sleep events are passed on to IHpApp.
 * AttachAppStatus turns the app's current status into a navigation that resets the stack. It reads
 * the IHpApp field without a null check, so it must only run after OnInitialized has resolved it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism;
using Prism.Ioc;
using Prism.DryIoc;
using Velromex.HpApp.ViewModels;
using Velromex.HpApp.Services;
using Velromex.HpApp.Models;
using Xamarin.Forms;
using Prism.Navigation;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Velromex.Ble;
using Velromex.Forms;
using Velromex.HpApp.Views;

namespace Velromex.HpApp
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Static cache of culture names that have resources. It is built on the first HasCulture
        /// call and shared by every App instance.
        /// </summary>
        private static string[] _availableCultures;
        private bool _designTime;
        /// <summary>
        /// Stays null until OnInitialized resolves it. If initialization throws before then, the
        /// lifecycle handlers skip their calls.
        /// </summary>
        private IHpApp _app;

        /// <summary>
        /// Passes a null platform initializer to the base constructor.
        /// </summary>
        public App()
            : this(null)
        { }

        public App(IPlatformInitializer initializer)
            : base(initializer)
        { }

        /// <summary>
        /// This is async void, so nothing awaits it. Any exception from localization, resolution or
        /// navigation is logged here and not propagated.
        /// </summary>
        protected async override void OnInitialized()
        {
            try
            {
                HpApp.Resx.AppColors.Select_Pioneer();
                // ローカライズ実装
                InitializeComponent();
                // Culture selection runs only on iOS and Android. Other platforms keep the default
                // resource culture.
                if(Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
                {
                    var locator = Xamarin.Forms.DependencyService.Get<ILocalize>();
                    var cultureInfo = locator.GetCurrentCultureInfo();
                    // If the device reports "fr-CA" and only "fr" resources exist, HasCulture
                    // still accepts it through its prefix walk. A culture with no match at any
                    // level becomes "en".
                    if (!HasCulture(cultureInfo))
                    {
                        cultureInfo = new System.Globalization.CultureInfo("en");
                    }
                    // The Localize helper, AppResource and the platform locale all get the same
                    // culture, so lookups from markup and from code agree.
                    Localize.LocalizeManager = HpApp.Resx.AppResource.ResourceManager;
                    Localize.Culture = cultureInfo;
                    HpApp.Resx.AppResource.Culture = cultureInfo;
                    locator.SetLocale(cultureInfo);
                }

                // The singleton is resolved after localization, so whatever it creates sees the
                // chosen culture.
                _app = this.Container.Resolve<IHpApp>();

                await NavigationService.NavigateAsync("StartupPage");
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }


        /// <summary>
        /// Pages are registered by type, so navigation strings such as "StartupPage" must match
        /// these class names.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<AppNavigationPage>();
            containerRegistry.RegisterForNavigation<StartupPage>();
            containerRegistry.RegisterForNavigation<NoPermissionPage>();
            containerRegistry.RegisterForNavigation<ErrorPage>();
            containerRegistry.RegisterForNavigation<ConnectStartGuidePage>();
            containerRegistry.RegisterForNavigation<ConnectStartPairingPage>();
            containerRegistry.RegisterForNavigation<PairingGuidePage>();
            containerRegistry.RegisterForNavigation<ConnectStatusPage>();
            containerRegistry.RegisterForNavigation<ConnectionFailedPage>();
            containerRegistry.RegisterForNavigation<DeviceControlPage>();
            containerRegistry.RegisterForNavigation<DisconnectGuidePage>();
            containerRegistry.RegisterForNavigation<AboutThisAppPage>();
            containerRegistry.RegisterForNavigation<AboutThisDevicePage>();
            containerRegistry.RegisterForNavigation<HowToUseRootPage>();
            containerRegistry.RegisterForNavigation<HowToUseDetailPage>();
            containerRegistry.RegisterForNavigation<LicenseListPage>();
            containerRegistry.RegisterForNavigation<LicenseViewPage>();

            // One HpApp and one BleDeviceFactory exist per container. IBluetoothLE is the existing
            // CrossBluetoothLE.Current instance, not a new object.
            containerRegistry.RegisterSingleton<IHpApp, Models.HpApp>();
            containerRegistry.RegisterSingleton<IBleDeviceFactory, BleDeviceFactory>();
            containerRegistry.RegisterInstance<IBluetoothLE>(CrossBluetoothLE.Current);
        }

        /// <summary>
        /// Walks from the specific culture to its parents by cutting off the last hyphen segment.
        /// For example, "zh-Hans-CN" is tried, then "zh-Hans", then "zh", and the walk stops when
        /// no hyphen is left. An empty name, which is the invariant culture, returns false at once.
        /// </summary>
        private Boolean HasCulture(System.Globalization.CultureInfo ci)
        {
            // もともと res に実装されている言語かどうか
            if (_availableCultures == null)
            {
                _availableCultures = GetAvailableCultures(HpApp.Resx.AppResource.ResourceManager);
            }

            var culture = ci.Name;
            while (!string.IsNullOrEmpty(culture))
            {
                if (_availableCultures.Contains(culture))
                    return true;
                int endIndex = culture.LastIndexOf('-');
                if (endIndex == -1)
                    break;
                culture = culture.Substring(0, endIndex);
            }
            return false;
        }
        /// <summary>
        /// Asks the resource manager about every known culture. Because tryParents is false, a
        /// culture is listed only if a resource set is found for that exact culture.
        /// </summary>
        private string[] GetAvailableCultures(System.Resources.ResourceManager rm)
        {
            var cultures = System.Globalization.CultureInfo.GetCultures(System.Globalization
                .CultureTypes.AllCultures);

            var stringCultures = new List<string>();

            foreach (var ci in cultures)
            {
                // The invariant culture has an empty name and is skipped.
                if (ci.Name == "")
                    continue;
                try
                {
                    var resourceSet = rm.GetResourceSet(ci, true, false);
                    if (resourceSet != null)
                        stringCultures.Add(ci.Name);
                }
                catch (System.Globalization.CultureNotFoundException)
                {
                    // A culture that raises CultureNotFoundException is left out and the scan
                    // continues.
                    continue;
                }
            }

            return stringCultures.ToArray();
        }


        protected async override void OnResume()
        {
            // The base runs first, then the app resumes. OnSleep uses the reverse order.
            base.OnResume();
            if (_app != null)
            {
                await _app.Resume();
            }
        }

        protected async override void OnSleep()
        {
            if (_app != null)
            {
                // Because the method is async void, base.OnSleep runs only after the app's Sleep
                // task finishes, which may be after the platform has already moved on.
                await _app.Sleep();
            }
            base.OnSleep();
        }


        // アプリケーションのステータスに合わせて、画面に表示するViewを決める。
        internal async void AttachAppStatus()
        {
            // A status without a case here causes no navigation.
            switch(_app.Status)
            {
                case AppStatus.NoPermission:
                    // The leading slash replaces the whole navigation stack, with
                    // AppNavigationPage hosting the target page.
                    await NavigationService.NavigateAsync("/AppNavigationPage/NoPermissionPage");
                    break;

                case AppStatus.BleOff:
                    // Only the Japanese message has a device type formatted into it. That value
                    // comes from IAppInfo, which is resolved from the container.
                    if(HpApp.Resx.AppResource.language_code == "ja")
                    {
                        var info = this.Container.Resolve<IAppInfo>();
                        await ShowErrorPage(String.Format(HpApp.Resx.AppResource.connect_bluetooth_turnon_ja, info.DeviceType));
                    }
                    else
                    {
                        await ShowErrorPage(HpApp.Resx.AppResource.connect_bluetooth_turnon);
                    }
                    break;

                case AppStatus.NoBle:
                    await ShowErrorPage("No BLE device");
                    break;

                case AppStatus.WaitStartConnect:
                    await NavigationService.NavigateAsync("/AppNavigationPage/ConnectStartGuidePage");
                    break;

                case AppStatus.Connecting:
                // Both transitional states show the same status page.
                case AppStatus.Disconnecting:
                    await NavigationService.NavigateAsync("/AppNavigationPage/ConnectStatusPage");
                    break;

                case AppStatus.ConnectionFailed:
                    await NavigationService.NavigateAsync("/AppNavigationPage/ConnectionFailedPage");
                    break;

                case AppStatus.Connected:
                    await NavigationService.NavigateAsync("/AppNavigationPage/DeviceControlPage");
                    break;
            }
        }

        private async System.Threading.Tasks.Task ShowErrorPage(string errorMessage)
        {
            var param = new NavigationParameters();
            // The destination reads the text under the key "Message", so the key must match there.
            param.Add("Message", errorMessage);
            await NavigationService.NavigateAsync("/AppNavigationPage//ErrorPage", param);
        }
    }
}
