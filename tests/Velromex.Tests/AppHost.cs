using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Simulator;
using Velromex.HpApp.Droid;
using Velromex.HpApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velromex.Tests
{
    /// <summary>
    /// Starts the app as Android does (MainActivity over the stand-ins) on a phone described in JSON,
    /// and runs its main thread until the screen shows what a test waits for.
    /// </summary>
    static class AppHost
    {
        /// <summary>
        /// Nulls each named private instance field, which for a field-like event drops every
        /// subscriber; a name with no such field makes GetField return null, and SetValue then
        /// throws.
        /// </summary>
        static void ClearInstance(object target, params string[] events)
        {
            foreach (var name in events)
            {
                target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, null);
            }
        }

        /// <summary>
        /// Holds members without braces so Phone can splice them; headset fields are appended after
        /// these, so a repeated key overrides the default because System.Text.Json keeps the last
        /// value.
        /// </summary>
        public const string Headset = @"""address"": ""F4:0E:11:12:34:56"", ""name"": ""HP-01"", ""bleId"": ""00000000-0000-0000-0000-f40e11123457"",
            ""bleName"": ""HP-01 LE"", ""manufacturer"": ""Velromex"", ""model"": ""HP-01"", ""firmware"": ""1.2.0"", ""software"": ""1.2.3"",
            ""brand"": ""Velromex"", ""battery"": 80, ""anc"": 1, ""codec"": ""AAC"", ""version"": 1, ""imageId"": 1";

        /// <summary>
        /// For Phone("\"bluetooth\": false") the JSON is { "bluetooth": false , "headset": {
        /// …defaults… } }; with empty arguments the commas are left out, so the text still parses.
        /// </summary>
        public static Phone Phone(string phone = "", string headset = "") =>
            Simulator.Phone.Parse($"{{ {phone} {(phone.Length > 0 ? "," : "")} \"headset\": {{ {Headset} {(headset.Length > 0 ? "," : "")} {headset} }} }}");

        /// <summary>
        /// Resolves from the Prism container of the running app, so it only works after Start.
        /// </summary>
        public static IHpApp App => ((Velromex.HpApp.App)Xamarin.Forms.Application.Current).Container.Resolve<IHpApp>();

        public static Page Page => FormsAppCompatActivity.CurrentPage;

        /// <summary>
        /// Starts MainActivity with a fresh data folder unless one is given (to see a previous run's settings).
        /// </summary>
        public static void Start(Phone phone, string dataDirectory = null)
        {
            Launcher.Sleep();
            ResetProcessCaches();
            Looper.Prepare();
            // CreateTempSubdirectory makes a new uniquely named folder, so settings saved by an
            // earlier test are not seen unless its folder is passed in.
            Launcher.DataDirectory = dataDirectory ?? Directory.CreateTempSubdirectory("velromex-test").FullName;
            Launcher.Start(typeof(MainActivity).Assembly);
        }

        public static T WaitFor<T>(Func<T, bool> condition = null, int seconds = 10) where T : Page
        {
            // The condition is only tried once the screen shows a T, and a null condition accepts
            // any T; on timeout the assertion names the page actually shown.
            Assert.True(Looper.MainLooper.RunUntil(() => Page is T page && (condition?.Invoke(page) ?? true), TimeSpan.FromSeconds(seconds)),
                $"Expected {typeof(T).Name}, but the screen shows {Page?.GetType().Name}");
            return (T)Page;
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 10) =>
            Assert.True(Looper.MainLooper.RunUntil(condition, TimeSpan.FromSeconds(seconds)), "Condition not reached");

        /// <summary>
        /// Pumps for the whole interval whatever happens, for waits that have no condition to
        /// watch.
        /// </summary>
        public static void Run(int milliseconds) => Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(milliseconds));

        /// <summary>
        /// The app keeps some caches for the process's life; a new test starts as a new process would.
        /// </summary>
        static void ResetProcessCaches()
        {
            // The previous app's listeners on the phone's radio and broadcasts go with its process.
            var ble = Plugin.BLE.CrossBluetoothLE.Current;
            ClearInstance(ble, "StateChanged");
            // Scanning is stopped before the adapter's event fields are cleared below.
            ble.Adapter.StopScanningForDevicesAsync();
            ClearInstance(ble.Adapter, "DeviceAdvertised", "DeviceConnectionLost", "ScanTimeoutElapsed");
            ((System.Collections.IDictionary)ble.Adapter.GetType().GetField("_devices", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ble.Adapter)).Clear();
            ((System.Collections.IList)typeof(Android.Content.Context).GetField("Receivers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            var implementations = (System.Collections.IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            foreach (var data in implementations.Values)
            {
                // Nulling the cached instance makes DependencyService create a new one on the next
                // Get; null entries are skipped.
                data?.GetType().GetField("<GlobalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(data, null);
            }
            // ToList copies the stack first, because each PopAsync removes the top popup from the
            // list being walked; one pop per popup shown empties it.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.ToList().ForEach(_ => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

            var asm = typeof(IHpApp).Assembly;
            var settings = asm.GetType("Velromex.HpApp.Models.AppSettings").GetProperty("Current").GetValue(null);
            foreach (var name in new[] { "_productInfos", "_usedIds" })
            {
                settings.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, null);
            }
            var scanner = asm.GetType("Velromex.HpApp.Models.DeviceScanner");
            foreach (var name in new[] { "_ignoredDevices", "_knownDevices" })
            {
                var field = scanner.GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
                // Clear is found on the field's own type, so the static collection object stays in
                // place and is only emptied.
                field.FieldType.GetMethod("Clear").Invoke(field.GetValue(null), null);
            }
        }
    }
}
