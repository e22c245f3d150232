// Stand-in for Android's Context, intents, broadcasts and resources (no Android here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
    }

    public class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";

        static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();

        public virtual Res.Resources Resources => ((Android.App.Application)Android.App.Application.Context).AppResources;

        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        /// <summary>
        /// Only the Bluetooth service exists here; any other name gives null, unlike Android.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == BluetoothService ? Android.Bluetooth.BluetoothManager.Instance : null;

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Receivers.Add((receiver, filter));
            return null;
        }

        /// <summary>
        /// Unregistering a receiver that is not registered does nothing here, while Android throws
        /// IllegalArgumentException.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver) => Receivers.RemoveAll(r => r.Receiver == receiver);

        /// <summary>
        /// Delivers the intent later, on the main thread, to each receiver whose filter has its action.
        /// </summary>
        public void SendBroadcast(Intent intent) => Looper.MainLooper.Post(() =>
        {
            foreach (var (receiver, filter) in Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList())
            {
                receiver.OnReceive(this, intent);
            }
        });

        /// <summary>
        /// Prints what would start. An intent for an app that is not installed has no activity.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (intent.Package != null && !Simulator.Phone.Current.InstalledApps.Contains(intent.Package))
            {
                throw new ActivityNotFoundException($"No activity found to handle {intent}");
            }
            Console.WriteLine($"[Android] start activity: {intent}");
        }

        /// <summary>
        /// Only location permissions can be denied here; every other permission counts as granted,
        /// unlike Android.
        /// </summary>
        public PM.Permission CheckSelfPermission(string permission) =>
            IsLocation(permission) && !Simulator.Phone.Current.LocationGranted ? PM.Permission.Denied : PM.Permission.Granted;

        internal static bool IsLocation(string permission) =>
            permission == Manifest.Permission.AccessFineLocation || permission == Manifest.Permission.AccessCoarseLocation;
    }

    public class ContextWrapper : Context
    {
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly List<string> Actions = new List<string>();

        public IntentFilter()
        {
        }

        public IntentFilter(string action) => AddAction(action);

        public void AddAction(string action) => Actions.Add(action);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionVoiceCommand = "android.intent.action.VOICE_COMMAND";

        readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public string Action { get; private set; }

        public string Package { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetPackage(string package)
        {
            Package = package;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            _extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            _extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        public Java.Lang.Object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        /// <summary>
        /// Flags print as enum names after the package, unlike Android, which writes flg=0x with
        /// hex digits before pkg.
        /// </summary>
        public override string ToString() => $"Intent {{ act={Action}{(Package != null ? " pkg=" + Package : "")}{(Flags != 0 ? " flg=" + Flags : "")} }}";
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    /// <summary>
    /// GetLaunchIntentForPackage here gives an intent with no launcher category or component,
    /// unlike the launch intent Android returns.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// The launch intent of an installed app, or null.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) =>
            Simulator.Phone.Current.InstalledApps.Contains(packageName)
                ? new Intent(Intent.ActionMain).SetPackage(packageName).SetFlags(ActivityFlags.NewTask) : null;
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's string resources: ids from its generated Resource class, texts from its
    /// Resources/values/strings.xml (embedded in the app's assembly).
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly Dictionary<int, string> _strings = new Dictionary<int, string>();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        internal Resources(Assembly app)
        {
            if (app == null)
            {
                return;
            }
            var ids = app.GetTypes().FirstOrDefault(t => t.Name == "String" && t.DeclaringType?.Name == "Resource");
            var xml = app.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("values.strings.xml"));
            if (ids == null || xml == null)
            {
                return;
            }
            using var stream = app.GetManifestResourceStream(xml);
            var texts = XDocument.Load(stream).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            foreach (var field in ids.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (texts.TryGetValue(field.Name, out var text))
                {
                    _strings[(int)field.GetValue(null)] = text;
                }
            }
        }

        public string GetString(int id) =>
            _strings.TryGetValue(id, out var text) ? text : throw new NotFoundException($"String resource ID #0x{id:x}");

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

