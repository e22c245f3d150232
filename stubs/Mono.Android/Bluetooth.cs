// Stand-in for the phone's classic Bluetooth (no Android here): adapter, devices, bonding and the
// A2DP/headset profiles, over the simulated headset. Broadcasts reach receivers on the main thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using Android.OS;
using Simulator;

namespace Android.Bluetooth
{
    public enum ProfileType
    {
        Headset = 1,
        A2dp = 2,
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
    }

    public enum State
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13,
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }

    public enum BluetoothDeviceType
    {
        Unknown = 0,
        Classic = 1,
        Le = 2,
        Dual = 3,
    }

    public enum MajorDeviceClass
    {
        AudioVideo = 0x400,
    }

    public enum DeviceClass
    {
        AudioVideoHandsFree = 0x408,
    }

    public interface IBluetoothProfile
    {
        IList<BluetoothDevice> ConnectedDevices { get; }

        ProfileState GetConnectionState(BluetoothDevice device);
    }

    public interface IBluetoothProfileServiceListener
    {
        void OnServiceConnected(ProfileType profile, IBluetoothProfile proxy);

        void OnServiceDisconnected(ProfileType profile);
    }

    public static class BluetoothProfile
    {
        public const string ExtraState = "android.bluetooth.profile.extra.STATE";
    }

    public class BluetoothManager : Java.Lang.Object
    {
        internal static BluetoothManager Instance { get; } = new BluetoothManager();

        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;
    }

    public class BluetoothClass : Java.Lang.Object
    {
        /// <summary>
        /// Every device here reports the audio/video major class and the hands-free device class,
        /// unlike Android, where BluetoothClass reflects the remote device.
        /// </summary>
        public MajorDeviceClass MajorDeviceClass => MajorDeviceClass.AudioVideo;

        public DeviceClass DeviceClass => DeviceClass.AudioVideoHandsFree;
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        /// <summary>
        /// This stub always has an adapter, unlike Android, where DefaultAdapter is null on a
        /// device without Bluetooth.
        /// </summary>
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        int _discovery;

        BluetoothAdapter()
        {
            Phone.AudioLinkChanged += (s, e) =>
            {
                var headset = Phone.Current.Headset;
                // This broadcast carries only the device and EXTRA_STATE, with no previous state,
                // and never reports Connecting or Disconnecting, unlike Android's A2DP
                // connection-state broadcast. No such broadcast is sent for the headset profile.
                var intent = new Intent(BluetoothA2dp.ActionConnectionStateChanged)
                    .PutExtra(BluetoothDevice.ExtraDevice, BluetoothDevice.For(headset))
                    .PutExtra(BluetoothProfile.ExtraState, (int)(headset.AudioConnected ? State.Connected : State.Disconnected));
                Application.Context.SendBroadcast(intent);
            };
            Phone.BondChanged += (s, e) => BluetoothDevice.For(Phone.Current.Headset).BondStateChanged();
        }

        public bool IsEnabled => Phone.Current.Bluetooth;

        public bool IsDiscovering { get; private set; }

        internal static Headset Headset => Phone.Current.Bluetooth ? Phone.Current.Headset : null;

        public ICollection<BluetoothDevice> BondedDevices =>
            Headset is Headset h && h.Bonded ? new List<BluetoothDevice> { BluetoothDevice.For(h) } : new List<BluetoothDevice>();

        /// <summary>
        /// Finds the headset when it is in range and reports it with ActionFound; ends after 12 s.
        /// </summary>
        public bool StartDiscovery()
        {
            if (!IsEnabled)
            {
                return false;
            }
            var round = ++_discovery;
            // No discovery started or finished broadcast is sent here, unlike Android.
            IsDiscovering = true;
            Later(500, () =>
            {
                if (IsDiscovering && round == _discovery && Headset is Headset h && h.InRange)
                {
                    // ActionFound carries only the device, without the class, name or signal
                    // strength extras Android adds.
                    Application.Context.SendBroadcast(new Intent(BluetoothDevice.ActionFound).PutExtra(BluetoothDevice.ExtraDevice, BluetoothDevice.For(h)));
                }
            });
            Later(12000, () =>
            {
                if (round == _discovery)
                {
                    IsDiscovering = false;
                }
            });
            return true;
        }

        /// <summary>
        /// Always returns true, even with Bluetooth off, where Android returns false.
        /// </summary>
        public bool CancelDiscovery()
        {
            _discovery++;
            IsDiscovering = false;
            return true;
        }

        /// <summary>
        /// The profile proxy arrives later through the listener, as on a phone.
        /// </summary>
        public bool GetProfileProxy(Context context, IBluetoothProfileServiceListener listener, ProfileType profile)
        {
            IBluetoothProfile proxy = profile == ProfileType.A2dp ? new BluetoothA2dp() : new BluetoothHeadset();
            Looper.MainLooper.Post(() => listener.OnServiceConnected(profile, proxy));
            return true;
        }

        /// <summary>
        /// The proxies here hold no connection to a profile service, so there is nothing to unbind.
        /// </summary>
        public void CloseProfileProxy(ProfileType profile, IBluetoothProfile proxy)
        {
        }

        internal static void Later(int milliseconds, Action action) =>
            Task.Delay(milliseconds).ContinueWith(_ => Looper.MainLooper.Post(action));
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        static readonly Dictionary<string, BluetoothDevice> Devices = new Dictionary<string, BluetoothDevice>(StringComparer.OrdinalIgnoreCase);

        bool _bonding;

        BluetoothDevice(string address) => Address = address;

        internal static BluetoothDevice For(Headset headset)
        {
            if (!Devices.TryGetValue(headset.Address, out var device))
            {
                Devices[headset.Address] = device = new BluetoothDevice(headset.Address);
            }
            return device;
        }

        internal Headset Headset => Phone.Current.Headset is Headset h && string.Equals(h.Address, Address, StringComparison.OrdinalIgnoreCase) ? h : null;

        public string Address { get; }

        public string Name => Headset?.Name;

        /// <summary>
        /// The type is always Dual here, unlike Android, which reports the remote device's type.
        /// </summary>
        public BluetoothDeviceType Type => BluetoothDeviceType.Dual;

        public BluetoothClass BluetoothClass { get; } = new BluetoothClass();

        public Bond BondState => Headset?.Bonded == true ? Bond.Bonded : _bonding ? Bond.Bonding : Bond.None;

        /// <summary>
        /// Starts bonding; the headset in pairing range accepts a moment later.
        /// </summary>
        public bool CreateBond()
        {
            if (BondState != Bond.None || BluetoothAdapter.Headset != Headset || Headset == null)
            {
                return false;
            }
            _bonding = true;
            BondStateChanged();
            BluetoothAdapter.Later(300, () =>
            {
                if (_bonding && Headset is Headset h && h.InRange && Phone.Current.Bluetooth)
                {
                    _bonding = false;
                    h.SetBonded(true);
                }
            });
            return true;
        }

        /// <summary>
        /// Only the device is put in this broadcast, without the bond state extras Android
        /// includes.
        /// </summary>
        internal void BondStateChanged() =>
            Application.Context.SendBroadcast(new Intent(ActionBondStateChanged).PutExtra(ExtraDevice, this));

        /// <summary>
        /// Hidden platform call, reached through reflection.
        /// </summary>
        bool cancelBondProcess()
        {
            if (!_bonding)
            {
                return false;
            }
            _bonding = false;
            BondStateChanged();
            return true;
        }
    }

    /// <summary>
    /// A profile proxy. connect/disconnect are hidden platform calls, reached through reflection.
    /// </summary>
    public abstract class BluetoothProfileProxy : Java.Lang.Object, IBluetoothProfile
    {
        readonly HashSet<string> _connecting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        internal abstract bool IsConnected(Headset headset);

        internal abstract void SetConnected(Headset headset, bool connected);

        public IList<BluetoothDevice> ConnectedDevices =>
            BluetoothAdapter.Headset is Headset h && IsConnected(h) ? new List<BluetoothDevice> { BluetoothDevice.For(h) } : new List<BluetoothDevice>();

        public ProfileState GetConnectionState(BluetoothDevice device) =>
            device.Headset is Headset h && IsConnected(h) ? ProfileState.Connected
                : _connecting.Contains(device.Address) ? ProfileState.Connecting : ProfileState.Disconnected;

        bool connect(BluetoothDevice device)
        {
            var headset = device.Headset;
            if (headset == null || BluetoothAdapter.Headset == null || !headset.Bonded || !headset.InRange)
            {
                return false;
            }
            _connecting.Add(device.Address);
            BluetoothAdapter.Later(300, () =>
            {
                if (_connecting.Remove(device.Address) && device.Headset is Headset h && h.Bonded && h.InRange && Phone.Current.Bluetooth)
                {
                    SetConnected(h, true);
                }
            });
            return true;
        }

        bool disconnect(BluetoothDevice device)
        {
            _connecting.Remove(device.Address);
            if (device.Headset is Headset h && IsConnected(h))
            {
                BluetoothAdapter.Later(100, () => SetConnected(h, false));
                return true;
            }
            return false;
        }
    }

    public sealed class BluetoothA2dp : BluetoothProfileProxy
    {
        public const string ActionConnectionStateChanged = "android.bluetooth.a2dp.profile.action.CONNECTION_STATE_CHANGED";

        internal override bool IsConnected(Headset headset) => headset.AudioConnected;

        internal override void SetConnected(Headset headset, bool connected) => headset.SetAudio(connected);
    }

    public sealed class BluetoothHeadset : BluetoothProfileProxy
    {
        internal override bool IsConnected(Headset headset) => headset.HandsFreeConnected;

        internal override void SetConnected(Headset headset, bool connected) => headset.HandsFreeConnected = connected;
    }
}
