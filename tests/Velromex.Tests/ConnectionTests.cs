/*
 * Drives the app against a simulated phone and headset, going through its own pages, view models
 * and services. Each test starts the app with JSON fragments describing the phone and headset,
 * then waits on app status or page changes. It then checks the simulated headset's state or the
 * control page's bound values. Waits poll rather than block, so where a test needs a state to have
 * passed before checking another, it waits on each state in turn.
 */
using System.IO;
using System.Threading;
using Android.App;
using Simulator;
using Velromex.Ble;
using Velromex.HpApp.Models;
using Velromex.HpApp.ViewModels;
using Velromex.HpApp.Views;
using Xunit;

namespace Velromex.Tests
{
    /// <summary>
    /// Connecting, controlling and disconnecting the simulated headset through the app's own services.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// The control page's view model is its binding context, so this cast reads the values the
        /// page shows.
        /// </summary>
        static DeviceControlPageViewModel Control(DeviceControlPage page) => (DeviceControlPageViewModel)page.BindingContext;

        /// <summary>
        /// The wait succeeds only when a DeviceControlPage is shown and the app reports Connected.
        /// The limit is 20 seconds.
        /// </summary>
        static DeviceControlPage Connected() => AppHost.WaitFor<DeviceControlPage>(p => AppHost.App.Status == AppStatus.Connected, 20);

        [Fact]
        public void ConnectsToThePairedHeadsetFromTheGuide()
        {
            // The headset argument is a JSON fragment. Here it starts the headset bonded but with
            // no link up, so the guide's paired-device command has to raise both the audio link
            // and the BLE link.
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true"));
            var guide = AppHost.WaitFor<ConnectStartGuidePage>();
            ((ConnectStartGuidePageViewModel)guide.BindingContext).ConnectToPairedDeviceCommand.Execute(null);
            Connected();
            Assert.True(Phone.Current.Headset.AudioConnected);
            Assert.True(Phone.Current.Headset.BleConnected);
        }

        [Fact]
        public void PairsANewHeadset()
        {
            // With no headset settings, the headset is not bonded. Going through the guide and the
            // pairing page has to bond it before the app connects.
            AppHost.Start(AppHost.Phone());
            var guide = AppHost.WaitFor<ConnectStartGuidePage>();
            ((ConnectStartGuidePageViewModel)guide.BindingContext).NextCommand.Execute(null);
            var pairing = AppHost.WaitFor<ConnectStartPairingPage>();
            ((ConnectStartPairingPageViewModel)pairing.BindingContext).NextCommand.Execute(null);
            Connected();
            Assert.True(Phone.Current.Headset.Bonded);
            Assert.True(Phone.Current.Headset.AudioConnected);
        }

        [Fact]
        public void AutoConnectsThroughAScanShowsAndSetsTheHeadsetsValuesAndCachesItForTheNextStart()
        {
            // The same data directory is passed to both starts, so whatever the first run stores
            // is what the second run finds.
            var data = Directory.CreateTempSubdirectory("velromex-test").FullName;
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true, \"updateAvailable\": true"), data);
            var control = Control(Connected());
            // Codec and update state arrive after the control page appears, so the test waits for
            // them before reading the other values.
            AppHost.WaitUntil(() => control.Codec == "AAC" && control.UpdateAvailable);
            Assert.Equal(80, control.BatteryLevel);
            Assert.Equal("Velromex HP-01", control.ProductName);
            Assert.Equal(AncStatus.On, control.AncStatus);
            Assert.Equal("Update available", control.UpdateStatusText);

            // ANC set from the app reaches the headset, and the headset's own change comes back.
            control.AncCommand.Execute(AncStatus.HearThrough);
            // HearThrough set from the app shows up on the headset as ANC value 2, and value 0
            // read back from the headset maps to Off.
            AppHost.WaitUntil(() => Phone.Current.Headset.Anc == 2);
            Phone.Current.Headset.Anc = 0;
            Phone.Current.Headset.NotifyStatus(0x0B);
            AppHost.WaitUntil(() => control.AncStatus == AncStatus.Off);
            // The sleep and the 200 of simulated run complete the first instance's life before the
            // restart reuses its data directory.
            Launcher.Sleep();
            AppHost.Run(200);

            // Next start: the headset no longer advertises, so only the cached product info can find it.
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true, \"bleName\": \"other\""), data);
            Connected();
        }

        [Fact]
        public void AScanKeepsAnotherHeadsetUnderItsOwnAddress()
        {
            AppHost.Start(AppHost.Phone());
            AppHost.WaitFor<ConnectStartGuidePage>();
            // A scanner built directly on the plugin's adapter bypasses the app's connect flow.
            // Only the headset the simulated phone provides can be seen.
            var scanner = new DeviceScanner(Plugin.BLE.CrossBluetoothLE.Current.Adapter);
            var searched = BdAddress.Parse("F4:0E:11:AA:BB:CC");
            // The searched address differs from the headset's, which ends 12:34:56, so the scan
            // over the one 1500 window finds nothing for it. It still records the headset it saw
            // under that headset's own address and BLE id.
            var scan = scanner.ScanDevice(searched, new[] { 1500 }, CancellationToken.None);
            AppHost.WaitUntil(() => scan.IsCompleted);
            Assert.Null(scan.Result.Item1);
            Assert.Null(scanner.GetKnownDevice(searched));
            Assert.Equal(Phone.Current.Headset.BleId, scanner.GetKnownDevice(BdAddress.Parse("F4:0E:11:12:34:56")).DeviceId);
        }

        [Fact]
        public void AnAudioConnectRightAfterTheServiceStartsWaitsForItsProfiles()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true"));
            AppHost.WaitFor<ConnectStartGuidePage>();
            // NewInstance gives a fresh audio service, so the connect call runs right after that
            // service starts rather than on one the app has already used.
            var a2dp = Xamarin.Forms.DependencyService.Get<IA2dpService>(Xamarin.Forms.DependencyFetchTarget.NewInstance);
            var connect = a2dp.Connect(true, new BleDeviceFactory(), CancellationToken.None);
            AppHost.WaitUntil(() => connect.IsCompleted);
            Assert.Null(connect.Exception);
            Assert.True(Phone.Current.Headset.AudioConnected);
        }

        [Fact]
        public void AutoConnectsThroughTheSystemList()
        {
            // The headset is listed among the system's devices, so the app can reach it without
            // first finding it in a scan.
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true, \"bleInSystemList\": true"));
            Connected();
        }

        [Fact]
        public void AFailedConnectShowsTheFailurePageAndRetryGoesBackToTheGuide()
        {
            // With the headset out of range, the paired-device connect can only fail, which leads
            // to the failure page.
            AppHost.Start(AppHost.Phone(headset: "\"inRange\": false"));
            var guide = AppHost.WaitFor<ConnectStartGuidePage>();
            ((ConnectStartGuidePageViewModel)guide.BindingContext).ConnectToPairedDeviceCommand.Execute(null);
            var failed = AppHost.WaitFor<ConnectionFailedPage>();
            ((ConnectionFailedPageViewModel)failed.BindingContext).RetryCommand.Execute(null);
            AppHost.WaitFor<ConnectStartGuidePage>();
        }

        [Fact]
        public void AnUnknownAncValueFromTheHeadsetLeavesTheStatus()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            var control = Control(Connected());
            AppHost.WaitUntil(() => control.AncStatus == AncStatus.On);
            // 7 maps to no ANC status. After 300 of run for the notification to be handled, the
            // shown status must still be On.
            Phone.Current.Headset.Anc = 7;
            Phone.Current.Headset.NotifyStatus(0x0B);
            AppHost.Run(300);
            Assert.Equal(AncStatus.On, control.AncStatus);
        }

        [Fact]
        public void TheControlServiceIsFoundUnderEachInterfaceItOffers()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            Connected();
            var device = AppHost.App.BleDevice;
            // One control-service object is returned for each of these interfaces, so Assert.Same
            // compares object identity, not equal values.
            var control = device.GetService<IHpControlService>();
            Assert.Same(control, device.GetService<IVolumeService>());
            Assert.Same(control, device.GetService<IAlertService>());
            Assert.Same(control, device.GetService<IUpdateService>());
            Assert.Same(control, device.GetService<IPlaybackService>());
        }

        [Fact]
        public void DisconnectDropsBothLinks()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            var page = Connected();
            // Disconnect from the control page has to take down the audio link as well as the BLE
            // link before the guide returns.
            Control(page).DisconnectCommand.Execute(null);
            AppHost.WaitFor<ConnectStartGuidePage>();
            Assert.False(Phone.Current.Headset.AudioConnected);
            Assert.False(Phone.Current.Headset.BleConnected);
        }

        [Fact]
        public void SleepDuringAConnectCancelsItAndResumeConnectsAgain()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            // Sleep is sent only once the connect is underway. The 500 of run then shows that the
            // cancelled connect does not bring the BLE link up late.
            AppHost.WaitUntil(() => AppHost.App.ConnectStatus == ConnectStatus.Connecting);
            Launcher.Sleep();
            AppHost.WaitUntil(() => AppHost.App.Status == AppStatus.WaitStartConnect);
            AppHost.Run(500);
            Assert.False(Phone.Current.Headset.BleConnected);
            Launcher.Resume();
            Connected();
        }

        [Fact]
        public void ALostLinkReconnects()
        {
            AppHost.Start(AppHost.Phone(headset: "\"bonded\": true, \"audioConnected\": true"));
            var control = Control(Connected());
            // Waiting for the codec makes sure the connection is fully up before the BLE link is
            // dropped.
            AppHost.WaitUntil(() => control.Codec == "AAC");
            Phone.Current.Headset.DropBle();
            // Waiting for the status to leave Connected first keeps the next call from matching
            // the page that was already showing.
            AppHost.WaitUntil(() => AppHost.App.Status != AppStatus.Connected);
            Connected();
            Assert.True(Phone.Current.Headset.BleConnected);
        }
    }
}
