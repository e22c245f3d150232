/*
 * Connects a Bluetooth classic audio device whose address the given BLE device factory knows, and
 * tracks which device is connected over A2DP. Connect finds the device, either among bonded
 * devices or by discovery. It bonds the device if needed, asks the A2DP and headset profiles to
 * connect, and waits for the A2DP connection broadcast. The waits are TaskCompletionSource fields,
 * completed by the broadcast receivers and the profile listener. Receivers and listener call back
 * into the owner's private handlers, which also keep ConnectedDeviceId and _a2dpDevice current and
 * raise ConnectedDeviceChanged.
 */
using Android.Bluetooth;
using Android.Content;
using Velromex.Ble;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: Dependency(typeof(Velromex.HpApp.Models.Droid.A2dpService))]
namespace Velromex.HpApp.Models.Droid
{
    class A2dpService : IA2dpService, IDisposable
    {
        /// <summary>
        /// Receives the profile proxies requested in the constructor and hands them to
        /// OnProfileArrived. A service disconnection is ignored.
        /// </summary>
        class ServiceListener : Java.Lang.Object, IBluetoothProfileServiceListener
        {
            private A2dpService _owner;

            public ServiceListener(A2dpService owner)
            {
                _owner = owner;
            }

            public void OnServiceConnected(ProfileType type, IBluetoothProfile profile)
            {
                _owner.OnProfileArrived(type, profile);
            }

            public void OnServiceDisconnected(ProfileType profile)
            {
            }
        }
        class A2dpReceiver : BroadcastReceiver
        {
            private A2dpService _owner;

            public A2dpReceiver(A2dpService owner)
            {
                _owner = owner;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // A missing state extra reads as 0. Only Connected and Disconnected are acted on,
                // so connecting and disconnecting states are ignored.
                if (intent.Action == BluetoothA2dp.ActionConnectionStateChanged)
                {
                    var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                    var state = (State)intent.GetIntExtra(BluetoothProfile.ExtraState, 0);
                    if(state == State.Connected)
                    {
                        _owner.OnA2dpConnected(device);
                    }
                    else if(state == State.Disconnected)
                    {
                        _owner.OnA2dpDisconnected(device);
                    }
                }
            }
        }

        /// <summary>
        /// Registered only for the length of a Connect call, for discovery results and bond state
        /// changes.
        /// </summary>
        class BtReceiver : BroadcastReceiver
        {
            private A2dpService _owner;

            public BtReceiver(A2dpService owner)
            {
                _owner = owner;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                if(intent.Action == BluetoothDevice.ActionFound)
                {
                    if(intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) is BluetoothDevice device)
                    {
                        _owner.OnBtDeviceFound(device);
                    }
                }
                else if(intent.Action == BluetoothDevice.ActionBondStateChanged)
                {
                    if (intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) is BluetoothDevice device)
                    {
                        _owner.OnBtDeviceBondStateChanged(device);
                    }
                }
            }
        }

        private BluetoothManager _bluetoothManager;
        private Velromex.Bluetooth.A2dpProxy _a2dpProxy;
        private Velromex.Bluetooth.HeadsetProxy _headsetProxy;
        private A2dpReceiver _receiver;

        private IBleDeviceFactory _bleDeviceFactory;
        /// <summary>
        /// The device whose bond Connect is waiting for. OnBtDeviceBondStateChanged reacts only to
        /// this device, and the catch block cancels its bond.
        /// </summary>
        private BluetoothDevice _bondingDevice;
        /// <summary>
        /// Non-null while an A2DP connection is known. Set and cleared only by the A2DP connect and
        /// disconnect handlers.
        /// </summary>
        private BluetoothDevice _a2dpDevice;

        /// <summary>
        /// These sources exist only during a Connect or Disconnect call and are null otherwise.
        /// Callbacks reach them through ?. so late broadcasts do nothing.
        /// </summary>
        private TaskCompletionSource<BluetoothDevice> _discoveryCompletionSource;
        private TaskCompletionSource<bool> _bondCompletionSource;
        private TaskCompletionSource<bool> _a2dpConnectCompletionSource;
        private TaskCompletionSource<bool> _disconnectCompletionSource;

        public event EventHandler ConnectedDeviceChanged;

        public byte[] ConnectedDeviceId { get; private set; }

        /// <summary>
        /// Proxies arrive later through the listener, so _a2dpProxy and _headsetProxy stay null
        /// until then. The proxies and the A2DP receiver are kept until Dispose.
        /// </summary>
        public A2dpService()
        {
            var context = Android.App.Application.Context;
            _bluetoothManager = context.GetSystemService(Context.BluetoothService) as BluetoothManager;

            var listener = new ServiceListener(this);
            _bluetoothManager.Adapter.GetProfileProxy(context, listener, ProfileType.A2dp);
            _bluetoothManager.Adapter.GetProfileProxy(context, listener, ProfileType.Headset);

            _receiver = new A2dpReceiver(this);
            context.RegisterReceiver(_receiver, new IntentFilter(BluetoothA2dp.ActionConnectionStateChanged));
        }

        public void Dispose()
        {
            _bluetoothManager.Adapter.CloseProfileProxy(ProfileType.A2dp, _a2dpProxy?.Profile);
            _bluetoothManager.Adapter.CloseProfileProxy(ProfileType.Headset, _headsetProxy?.Profile);
            if (_receiver != null)
            {
                var context = Android.App.Application.Context;
                context.UnregisterReceiver(_receiver);
                _receiver.Dispose();
                _receiver = null;
            }
        }

        public async Task Connect(bool pairedDevice, IBleDeviceFactory bleDeviceFactory, CancellationToken cancellationToken)
        {
            // A second Connect while a device is connected throws instead of replacing it.
            if (_a2dpDevice != null)
            {
                throw new BleException("Device already connected");
            }

            _bleDeviceFactory = bleDeviceFactory ?? throw new ArgumentNullException();
            // All three sources are created before the receiver is registered, so a broadcast that
            // arrives at once already has somewhere to complete.
            _discoveryCompletionSource = new TaskCompletionSource<BluetoothDevice>();
            _a2dpConnectCompletionSource = new TaskCompletionSource<bool>();
            _bondCompletionSource = new TaskCompletionSource<bool>();

            var context = Android.App.Application.Context;
            var adapter = _bluetoothManager.Adapter;
            var btReceiverFilter = new IntentFilter();
            btReceiverFilter.AddAction(BluetoothDevice.ActionFound);
            btReceiverFilter.AddAction(BluetoothDevice.ActionBondStateChanged);

            var receiver = new BtReceiver(this);
            context.RegisterReceiver(receiver, btReceiverFilter);
            try
            {
                // Cancellation ends the discovery and bond waits. The wait for the A2DP connection
                // broadcast has its own time limit in the loop below.
                using (cancellationToken.Register(() => {
                    _discoveryCompletionSource?.TrySetCanceled(cancellationToken);
                    _bondCompletionSource?.TrySetCanceled(cancellationToken);
                }))
                {
                    BluetoothDevice btDevice;
                    if (pairedDevice)
                    {
                        btDevice = GetBondedTargetDevice(adapter, _bleDeviceFactory);
                    }
                    else
                    {
                        btDevice = await DiscoverDevice(adapter);
                    }

                    // A device in state None has bonding started. One already bonding is only
                    // watched. Either way, the wait ends when the bond completes or falls back to
                    // None.
                    if (btDevice.BondState != Bond.Bonded)
                    {
                        if (btDevice.BondState == Bond.None)
                        {
                            _bondingDevice = btDevice;
                            btDevice.CreateBond();
                        }
                        else if (btDevice.BondState == Bond.Bonding)
                        {
                            _bondingDevice = btDevice;
                        }

                        await _bondCompletionSource.Task;
                        _bondingDevice = null;

                        // A false result means the bond state went back to None, so the state is
                        // checked again rather than trusting the result.
                        if (btDevice.BondState != Bond.Bonded)
                        {
                            throw new BleException("Bond failed");
                        }
                    }

                    // Up to 12 attempts, each waiting 2.5 s, so about 30 s in total. Each round
                    // re-requests any profile that has fallen back to Disconnected; a profile whose
                    // proxy has not arrived yet is requested in a later round.
                    for (int i = 0 ; i < 12 && _a2dpDevice == null ; i++)
                    {
                        // A null state means that proxy has not arrived yet, so neither Connect
                        // call is made in this round.
                        var state = _a2dpProxy?.GetConnectionState(btDevice);
                        // Failure to request the A2DP connection aborts Connect, unlike the
                        // headset request below.
                        if (state == ProfileState.Disconnected && !_a2dpProxy.Connect(btDevice))
                        {
                            throw new Exception("A2DP can not connect to profile");
                        }

                        state = _headsetProxy?.GetConnectionState(btDevice);
                        if (state == ProfileState.Disconnected && !_headsetProxy.Connect(btDevice))
                        {
                            //ヘッドセットの接続に失敗したとしても問題はないので通知するのみ.
                            Velromex.Log.Warn("Headset can not connect to profile");
                        }

                        var connectTask = _a2dpConnectCompletionSource.Task;
                        // Each round waits at most 2.5 s for OnA2dpConnected to complete the
                        // source. The loop condition also stops early if a connection event
                        // arrived between rounds.
                        var completedTask = await Task.WhenAny(connectTask, Task.Delay(2500));
                        if (completedTask == connectTask) break;
                    }

                    if (_a2dpDevice == null)
                    {
                        throw new Exception("A2DP connect timeout");
                    }
                }
            }
            catch(Exception ex)
            {
                // Logs the error and cancels a bond still in progress, so a failed or cancelled
                // Connect leaves no half-made bond. The exception is then rethrown unchanged.
                Velromex.Log.Exception(ex);
                if (_bondingDevice != null && _bondingDevice.BondState != Bond.None)
                {
                    Com.Velromex.Btlib.BtDeviceProxy.CancelBondProcess(_bondingDevice);
                }
                _bondingDevice = null;
                throw;
            }
            finally
            {
                // Runs on success and failure alike. It stops the found and bond-state broadcasts
                // and clears the sources so later callbacks are ignored.
                context.UnregisterReceiver(receiver);
                _discoveryCompletionSource = null;
                _a2dpConnectCompletionSource = null;
                _bondCompletionSource = null;
            }
        }

        /// <summary>
        /// Returns the first bonded dual-mode device whose parsed address the factory knows. It
        /// throws when none matches.
        /// </summary>
        private BluetoothDevice GetBondedTargetDevice(BluetoothAdapter adapter, IBleDeviceFactory bleDeviceFactory)
        {
            foreach (var device in adapter.BondedDevices)
            {
                if (device.Type == BluetoothDeviceType.Dual && BdAddress.TryParse(device.Address, out var bdAddress))
                {
                    if (bleDeviceFactory.IsKnownBdAddress(bdAddress)) return device;
                }
            }
            throw new Exception("Bonded device not found");
        }

        private async Task<BluetoothDevice> DiscoverDevice(BluetoothAdapter adapter)
        {
            var discoveryTask = _discoveryCompletionSource.Task;
            try
            {
                Task completedTask;

                // Checks every 3 s and restarts discovery if the adapter has stopped, until a
                // target device is found or the wait is cancelled.
                do
                {
                    if (!adapter.IsDiscovering)
                    {
                        adapter.StartDiscovery();
                    }
                    completedTask = await Task.WhenAny(discoveryTask, Task.Delay(3000));
                }
                while (completedTask != discoveryTask);

                // If the wait was cancelled, awaiting it throws the cancellation, which ends Connect.
                return await discoveryTask;
            }
            finally
            {
                // Stops any discovery still running, whether the device was found or the wait was
                // cancelled.
                if (adapter.IsDiscovering)
                {
                    adapter.CancelDiscovery();
                }
            }
        }

        /// <summary>
        /// Asks both profiles to disconnect, then waits up to 5 s for the A2DP disconnect
        /// broadcast. A timeout is not reported, and with no device connected nothing happens.
        /// </summary>
        public async Task Disconnect()
        {
            if (_a2dpDevice != null)
            {
                _disconnectCompletionSource = new TaskCompletionSource<bool>();

                var device = _a2dpDevice;
                _a2dpProxy?.Disconnect(device);
                _headsetProxy?.Disconnect(device);

                await Task.WhenAny(_disconnectCompletionSource.Task, Task.Delay(5000));
                
                _disconnectCompletionSource = null;
            }
        }

        private void OnProfileArrived(ProfileType type, IBluetoothProfile profile)
        {
            if(type == ProfileType.A2dp)
            {
                _a2dpProxy = new Velromex.Bluetooth.A2dpProxy(profile as BluetoothA2dp);
                // When the A2DP proxy arrives with devices already connected, only the first is
                // adopted as the connected device.
                foreach(var device in _a2dpProxy.ConnectedDevices)
                {
                    OnA2dpConnected(device);
                    break;
                }
            }
            else if(type == ProfileType.Headset)
            {
                _headsetProxy = new Velromex.Bluetooth.HeadsetProxy(profile as BluetoothHeadset);
            }
        }

        private void OnA2dpConnected(BluetoothDevice device)
        {
            if(Velromex.Ble.BdAddress.TryParse(device.Address, out var bdAddress))
            {
                // Repeated Connected broadcasts for the current device are ignored, so the event
                // fires only when the device changes. Addresses that fail to parse are ignored.
                if(ConnectedDeviceId == null || !ConnectedDeviceId.SequenceEqual(bdAddress))
                {
                    _a2dpDevice = device;
                    ConnectedDeviceId = bdAddress;
                    _a2dpConnectCompletionSource?.TrySetResult(true);
                    ConnectedDeviceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void OnA2dpDisconnected(BluetoothDevice device)
        {
            byte[] bdAddress;
            // A broadcast without a device is treated as concerning the current device.
            if(device != null)
            {
                Velromex.Ble.BdAddress.TryParse(device.Address, out bdAddress);
            }
            else
            {
                bdAddress = ConnectedDeviceId;
            }

            // Clears state only when the disconnected address matches the current one, so other
            // devices' disconnects are ignored.
            if (ConnectedDeviceId != null && ConnectedDeviceId.SequenceEqual(bdAddress))
            {
                _a2dpDevice = null;
                ConnectedDeviceId = null;
                _disconnectCompletionSource?.TrySetResult(true);
                ConnectedDeviceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnBtDeviceFound(BluetoothDevice device)
        {
            if(IsTargetDevice(device))
            {
                _discoveryCompletionSource?.TrySetResult(device);
            }
        }

        private bool IsTargetDevice(BluetoothDevice device)
        {
            // A discovered device counts as a target only if it is dual-mode and of the
            // audio-video hands-free class. It also needs a parsable address that the factory
            // knows.
            return device.Type == BluetoothDeviceType.Dual && 
                device.BluetoothClass.MajorDeviceClass == MajorDeviceClass.AudioVideo &&
                device.BluetoothClass.DeviceClass == DeviceClass.AudioVideoHandsFree &&
                Velromex.Ble.BdAddress.TryParse(device.Address, out var bdAddress) &&
                _bleDeviceFactory.IsKnownBdAddress(bdAddress);
        }

        private void OnBtDeviceBondStateChanged(BluetoothDevice device)
        {
            // Addresses are compared without regard to case. Bonding-in-progress states leave the
            // wait pending.
            if(_bondingDevice != null && string.Compare(device.Address, _bondingDevice.Address, true) == 0)
            {
                if(device.BondState == Bond.Bonded)
                {
                    _bondCompletionSource?.TrySetResult(true);
                }
                else if(device.BondState == Bond.None)
                {
                    _bondCompletionSource?.TrySetResult(false);
                }
            }
        }
    }
}
