/*
 * Checks which page start-up leads to for a given phone state. The states covered are no headset
 * in range, no location permission and Bluetooth off. A further test reads the app-info service
 * from the app's container. Each blocked state must move on to the connect guide once it is
 * resolved.
 */
using Android.App;
using Simulator;
using Velromex.HpApp.Models;
using Velromex.HpApp.ViewModels;
using Velromex.HpApp.Views;
using Xamarin.Forms;
using Xunit;

namespace Velromex.Tests
{
    /// <summary>
    /// Start-up as MainActivity runs it: the page for the app's status.
    /// </summary>
    public class StartupTests
    {
        [Fact]
        public void WithNoHeadsetInReachTheAppWaitsOnTheConnectGuide()
        {
            // With the headset out of range, nothing can connect, so the app stays on the guide.
            AppHost.Start(AppHost.Phone(headset: "\"inRange\": false"));
            var page = AppHost.WaitFor<ConnectStartGuidePage>();
            Assert.IsType<RelativeLayout>(page.Content);
            Assert.NotNull(page.ContentView);
        }

        [Fact]
        public void WithoutLocationPermissionTheAllowButtonAsksAndMovesOn()
        {
            // Location is denied in the phone fragment, and the headset is out of range so that
            // the app stops at the guide after the permission is granted.
            AppHost.Start(AppHost.Phone("\"locationGranted\": false", "\"inRange\": false"));
            var page = AppHost.WaitFor<NoPermissionPage>();
            ((NoPermissionPageViewModel)page.BindingContext).RequestPermissionCommand.Execute(null);
            AppHost.WaitFor<ConnectStartGuidePage>();
            Assert.True(Phone.Current.LocationGranted);
        }

        [Fact]
        public void WithBluetoothOffTheErrorPageAsksToTurnItOnAndTurningItOnMovesOn()
        {
            AppHost.Start(AppHost.Phone("\"bluetooth\": false", "\"inRange\": false"));
            var page = AppHost.WaitFor<ErrorPage>();
            Assert.StartsWith("Bluetooth is off", ((ErrorPageViewModel)page.BindingContext).ErrorMessage);
            // Turning Bluetooth on while the error page is showing must move the app on without
            // any user action.
            Phone.Current.SetBluetooth(true);
            AppHost.WaitFor<ConnectStartGuidePage>();
        }

        [Fact]
        public void AppVersionIsBrandAndVersionFromTheStringResources()
        {
            AppHost.Start(AppHost.Phone(headset: "\"inRange\": false"));
            AppHost.WaitFor<ConnectStartGuidePage>();
            // The service comes from the running app's container, so it can only be resolved after
            // start-up has reached a page.
            var info = ((Velromex.HpApp.App)Xamarin.Forms.Application.Current).Container.Resolve<IAppInfo>();
            Assert.Equal("Velromex 1.0.0", info.Version);
            Assert.Equal(AppBrand.Pioneer, info.Brand);
        }
    }
}
