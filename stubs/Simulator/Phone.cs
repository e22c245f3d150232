// Stand-in for the phone's Bluetooth radio and settings (no phone here), read from a JSON file.
// Both the Android stand-in and the Plugin.BLE replacement see the phone and its one headset through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Simulator
{
    public class Phone
    {
        /// <summary>
        /// The phone the stand-ins see. Load replaces it; the events stay with the class.
        /// </summary>
        public static Phone Current { get; private set; } = new Phone();

        /// <summary>
        /// Runs radio events later on the phone's main thread; the Android stand-in sets it to its queue.
        /// </summary>
        public static Action<Action> Dispatch { get; set; } = action => System.Threading.Tasks.Task.Run(action);

        /// <summary>Bluetooth switched on or off.</summary>
        public static event EventHandler BluetoothChanged;

        /// <summary>The headset's audio (A2DP) link went up or down.</summary>
        public static event EventHandler AudioLinkChanged;

        /// <summary>The headset's bond changed.</summary>
        public static event EventHandler BondChanged;

        /// <summary>The headset's BLE link dropped without the phone asking.</summary>
        public static event EventHandler BleLinkLost;

        public bool Bluetooth { get; set; } = true;
        public bool LocationGranted { get; set; } = true;
        public string Locale { get; set; } = "en-US";
        /// <summary>What Xamarin.Forms reports as Device.RuntimePlatform; "iOS" lets the shared app take its iOS branches.</summary>
        public string Platform { get; set; } = "Android";
        public List<string> InstalledApps { get; set; } = new List<string>();
        public Headset Headset { get; set; }

        public static Phone Load(string path) => Use(JsonSerializer.Deserialize<Phone>(File.ReadAllText(path), JsonOptions));

        public static Phone Parse(string json) => Use(JsonSerializer.Deserialize<Phone>(json, JsonOptions));

        static Phone Use(Phone phone)
        {
            Current = phone;
            return phone;
        }

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>
        /// Switching off drops every link to the headset.
        /// </summary>
        public void SetBluetooth(bool on)
        {
            if (on == Bluetooth)
            {
                return;
            }
            Bluetooth = on;
            if (!on && Headset != null)
            {
                Headset.SetAudio(false);
                Headset.DropBle();
            }
            Raise(BluetoothChanged);
        }

        internal static void Raise(EventHandler handler) => Dispatch(() => handler?.Invoke(Current, EventArgs.Empty));

        internal static void RaiseAudio() => Raise(AudioLinkChanged);

        internal static void RaiseBond() => Raise(BondChanged);

        internal static void RaiseBleLost() => Raise(BleLinkLost);
    }
}
