/*
 * Manages the headphone connection. It watches the Bluetooth adapter state and the system A2DP
 * audio connection, and when the A2DP device is one the device factory recognises, it finds and
 * connects the matching BLE peripheral and wraps it in an IBleDevice. Control enters through the
 * public lifecycle and connect methods and through three event handlers: adapter state, A2DP
 * change and lost link. These mostly lead into the A2DP change handler and then into
 * ConnectPeripheral. Two shared values drive every decision: Status holds the overall app phase
 * and ConnectStatus the step within a connection. Handlers are hooked up only after Resume or
 * RequestPermission gets permission, and _runApp stops the state and A2DP handlers from acting
 * while the app sleeps.
 */
using Velromex.Ble;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.EventArgs;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Velromex.HpApp.Models
{
    public class HpApp : IHpApp
    {
        /// <summary>
        /// Milliseconds the connect sequence waits after the BLE device is created before Status
        /// becomes Connected; a reconnect after a lost link passes 0 instead.
        /// </summary>
        private const int DefaultConnectedDelay = 750;
        /// <summary>
        /// Sleeping while connected for this long drops the BLE link; because the timer ticks every
        /// 30 s, the drop lands between 240 and 270 s after Sleep.
        /// </summary>
        private const int SleepDisconnectTimeout = 240000; // 240 Sec

        private IDependencyService _dependencyService;
        private Plugin.BLE.Abstractions.Contracts.IBluetoothLE _ble;
        private IA2dpService _a2dpService;
        private IBleDeviceFactory _bleDeviceFactory;
        private IAppService _appService;

        /// <summary>
        /// Set once Startup has initialised the BLE stack and subscribed to its events, so later
        /// Startup calls only rerun the connect sequence.
        /// </summary>
        private bool _bleInitialized;
        /// <summary>
        /// True between Resume and Sleep; the BLE state and A2DP handlers return at once while it
        /// is false, and the auto-disconnect timer stops once it is true again.
        /// </summary>
        private bool _runApp;
        /// <summary>
        /// Re-entry guard so a second CancelConnect does not cancel and poll again while one is
        /// already waiting.
        /// </summary>
        private bool _connectCancelling;
        private AppStatus _appStatus;
        private ConnectStatus _connectStatus;

        /// <summary>
        /// Id of the A2DP device the current BLE connection belongs to; the stored product info
        /// lookup, the system-device match and the scanner all search by this id.
        /// </summary>
        private byte[] _a2dpDeviceId;
        /// <summary>
        /// Shared by ConnectDevice and ConnectPeripheral: ConnectPeripheral reuses a source that is
        /// still set and disposes it when it ends, so CancelConnect only has something to cancel
        /// while one of them is running.
        /// </summary>
        private CancellationTokenSource _connectCancellationTokenSource;
        private Plugin.BLE.Abstractions.Contracts.IDevice _peripheral;
        private AdvertiseProductInfo _productInfo;
        /// <summary>
        /// Delay used by the next ConnectPeripheral; DisconnectPeripheral resets it to 0, so a
        /// connect not started through StartConnectSequence skips the wait.
        /// </summary>
        private int _connectedSwitchDelay;
        private IBleDevice _bleDevice;
        private int _sleepEnterTime;

        public event EventHandler AppStatusChanged;
        public event EventHandler ConnectStatusChanged;
        public event EventHandler Disconnected;

        public HpApp(
            IDependencyService dependencyService,
            Plugin.BLE.Abstractions.Contracts.IBluetoothLE ble,
            IBleDeviceFactory bleDeviceFactory,
            IAppService appService
        )
        {
            _dependencyService = dependencyService;
            _ble = ble;
            _bleDeviceFactory = bleDeviceFactory;
            _appService = appService;
        }

        /// <summary>
        /// _runApp is set first so the handlers Startup triggers are not ignored; without
        /// permission any live link is torn down and Status reports NoPermission.
        /// </summary>
        public async Task Resume()
        {
            _runApp = true;
            if (await _appService.CheckPermission())
            {
                Startup();
            }
            else
            {
                await DisconnectPeripheral();
                ConnectStatus = Models.ConnectStatus.Disconnected;
                Status = AppStatus.NoPermission;
            }
        }

        /// <summary>
        /// Only a BLE connect in its Connecting or Attaching step is cancelled; an A2DP pairing
        /// step keeps running, and a finished connection gets the delayed auto-disconnect instead.
        /// Settings are saved on every sleep.
        /// </summary>
        public async Task Sleep()
        {
            _runApp = false;
            if (Status == AppStatus.Connecting)
            {
                if (ConnectStatus == Models.ConnectStatus.Connecting
                    || ConnectStatus == Models.ConnectStatus.Attaching)
                {
                    await CancelConnect();
                    Status = AppStatus.WaitStartConnect;
                }
            }
            else if (Status == AppStatus.Connected)
            {
                StartAutoDisconnectTimer();
            }

            await AppSettings.Current.Save();
        }

        private void StartAutoDisconnectTimer()
        {
            // Kept in a field, so a timer left from an earlier sleep counts from the latest one.
            _sleepEnterTime = Environment.TickCount;

            // Polls every 30 s so it can stop early: returning false ends the timer once the app
            // resumes or the link is gone. Example: Sleep at tick 1000000 keeps polling until the
            // tick reaches 1240000. In C#'s default unchecked context the int subtraction stays
            // correct across a TickCount wrap.
            Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                if (_runApp || ConnectStatus != Models.ConnectStatus.Connected)
                {
                    return false;
                }

                if (Environment.TickCount - _sleepEnterTime >= SleepDisconnectTimeout)
                {
                    // Rechecked on the main thread, because the app may have resumed or the link
                    // changed between this tick and the callback.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (!_runApp && ConnectStatus == Models.ConnectStatus.Connected)
                        {
                            await Disconnect(false);
                        }
                    });

                    return false;
                }

                return true;
            });
        }

        /// <summary>
        /// Only acts in NoPermission; a granted request runs the same Startup as Resume.
        /// </summary>
        public async Task RequestPermission()
        {
            if (Status == AppStatus.NoPermission)
            {
                if (await _appService.RequestPermission())
                {
                    Startup();
                }
            }
        }

        /// <summary>
        /// The BLE stack is initialised and events subscribed only on the first call. Each call
        /// then evaluates the current adapter state at once, since StateChanged does not fire for a
        /// state that already holds.
        /// </summary>
        private void Startup()
        {
            if (!_bleInitialized)
            {
                _bleInitialized = true;
                _ble.Initialize();
                _ble.StateChanged += OnBleStateChanged;
                _ble.Adapter.DeviceConnectionLost += adapter_DeviceLost;
                _a2dpService = _dependencyService.Get<IA2dpService>();
                _a2dpService.ConnectedDeviceChanged += OnA2dpConnectedDeviceChanged;
            }

            StartConnectSequence(DefaultConnectedDelay);
        }

        public bool CanBluetoothConnect => Device.RuntimePlatform == Device.Android;

        /// <summary>
        /// Starts an A2DP connect to a paired device or a new pairing. If A2DP is already up, it
        /// skips straight to the change handler, which starts the BLE step.
        /// </summary>
        public async void ConnectDevice(bool pairedDevice)
        {
            if (!CanBluetoothConnect)
                throw new InvalidOperationException("Can not auto pairing on iOS device");

            if (Status != AppStatus.WaitStartConnect)
                throw new InvalidOperationException("HpApp Invalid status: not WaitStartPairing");

            if (_a2dpService.ConnectedDeviceId != null)
            {
                OnA2dpConnectedDeviceChanged(_a2dpService, EventArgs.Empty);
                return;
            }

            try
            {
                Status = AppStatus.Connecting;
                if (pairedDevice)
                {
                    ConnectStatus = Models.ConnectStatus.ConnectingToPaired;
                }
                else
                {
                    ConnectStatus = Models.ConnectStatus.Pairing;
                }

                // The 60-second limit covers the A2DP step. If the BLE step starts while this
                // source is still set, ConnectPeripheral reuses it and the limit carries over,
                // which is why the source is kept on success.
                _connectCancellationTokenSource = new CancellationTokenSource();
                _connectCancellationTokenSource.CancelAfter(60000);

                await _a2dpService.Connect(pairedDevice, _bleDeviceFactory, _connectCancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                Log.Exception(e, nameof(ConnectDevice));
                // Statuses are reset only if nothing else has moved them on, for example the
                // change handler having already started the BLE step.
                if (Status == AppStatus.Connecting)
                {
                    ConnectStatus = Models.ConnectStatus.Disconnected;
                    Status = AppStatus.ConnectionFailed;
                }
                Utils.Dispose(ref _connectCancellationTokenSource);
            }
        }

        /// <summary>
        /// Only acts from ConnectionFailed, restarting the sequence with the default delay.
        /// </summary>
        public void RetryConnect()
        {
            if (Status == AppStatus.ConnectionFailed)
            {
                StartConnectSequence(DefaultConnectedDelay);
            }
        }

        /// <summary>
        /// Routes through the BLE state handler, so startup, retry and reconnect all pass the same
        /// adapter checks before any attempt.
        /// </summary>
        private void StartConnectSequence(int connectedDelay = DefaultConnectedDelay)
        {
            _connectedSwitchDelay = connectedDelay;
            OnBleStateChanged(_ble, EventArgs.Empty);
        }

        private async void OnBleStateChanged(object sender, EventArgs e)
        {
            if (!_runApp)
            {
                return;
            }

            // Unknown and the two turning states are left alone to wait for the next StateChanged
            // event; any state not listed, such as Off, tears down the link and forgets the A2DP
            // id.
            switch (_ble.State)
            {
                case Plugin.BLE.Abstractions.Contracts.BluetoothState.On:
                    OnA2dpConnectedDeviceChanged(_a2dpService, EventArgs.Empty);
                    break;

                case Plugin.BLE.Abstractions.Contracts.BluetoothState.Unauthorized:
                    Status = AppStatus.NoPermission;
                    break;

                case Plugin.BLE.Abstractions.Contracts.BluetoothState.Unavailable:
                    Status = AppStatus.NoBle;
                    break;

                case Plugin.BLE.Abstractions.Contracts.BluetoothState.Unknown:
                    break;

                case Plugin.BLE.Abstractions.Contracts.BluetoothState.TurningOn:
                    break;

                case Plugin.BLE.Abstractions.Contracts.BluetoothState.TurningOff:
                    break;

                default:
                    await DisconnectPeripheral();
                    _a2dpDeviceId = null;
                    ConnectStatus = Models.ConnectStatus.Disconnected;
                    Status = AppStatus.BleOff;
                    break;
            }
        }

        /// <summary>
        /// Reached on A2DP changes, when BLE turns on and from ConnectDevice. It reads the current
        /// A2DP device and either starts the BLE connection for it or resets the statuses when the
        /// device is absent or not recognised.
        /// </summary>
        private async void OnA2dpConnectedDeviceChanged(object sender, EventArgs e)
        {
            if (!_runApp)
            {
                return;
            }

            byte[] id = _a2dpService.ConnectedDeviceId;

            if (_bleDeviceFactory.IsKnownBdAddress(id))
            {
                // A peripheral already reported disconnected is cleared so its stale handle is not
                // reused; clearing it also makes the Connected case below reconnect, since
                // _peripheral becomes null.
                if (_peripheral != null && _peripheral.State == DeviceState.Disconnected)
                {
                    await DisconnectPeripheral();
                }

                // Connects when idle, waiting or failed, when ConnectDevice's A2DP step has just
                // finished, or when connected to a different device or with no peripheral; a BLE
                // connect already in Connecting or Attaching is not restarted. Example: Connected
                // to device A, the A2DP id changes to B, and a connection to B starts.
                if (Status == AppStatus.Startup
                    || Status == AppStatus.NoPermission
                    || Status == AppStatus.BleOff
                    || Status == AppStatus.WaitStartConnect
                    || Status == AppStatus.ConnectionFailed
                    || (Status == AppStatus.Connecting
                        && (ConnectStatus == Models.ConnectStatus.Pairing
                            || ConnectStatus == Models.ConnectStatus.ConnectingToPaired))
                    || (Status == AppStatus.Connected
                        && (!BdAddress.IsEquals(id, _a2dpDeviceId)
                            || _peripheral == null)))
                {
                    _a2dpDeviceId = id;
                    await ConnectPeripheral();
                }
            }
            else
            {
                // Waiting states fall back to WaitStartConnect, a BLE connect in progress is
                // cancelled and marked failed, and a live connection is dropped.
                if (Status == AppStatus.Startup
                    || Status == AppStatus.NoPermission
                    || Status == AppStatus.BleOff)
                {
                    ConnectStatus = Models.ConnectStatus.Disconnected;
                    Status = AppStatus.WaitStartConnect;
                }
                else if (Status == AppStatus.Connecting)
                {
                    if (ConnectStatus == Models.ConnectStatus.Connecting
                        || ConnectStatus == Models.ConnectStatus.Attaching)
                    {
                        await CancelConnect();
                        Status = AppStatus.ConnectionFailed;
                    }
                }
                else if (Status == AppStatus.ConnectionFailed)
                {
                    ConnectStatus = Models.ConnectStatus.Disconnected;
                    Status = AppStatus.WaitStartConnect;
                }
                else if (Status == AppStatus.Connected
                    && ConnectStatus == Models.ConnectStatus.Connected)
                {
                    // After dropping the link, the sequence is rerun so the adapter state is
                    // checked again.
                    await Disconnect(false);
                    StartConnectSequence(DefaultConnectedDelay);
                }
            }
        }

        /// <summary>
        /// Finds the peripheral three ways, in this order: product info saved from an earlier
        /// connection, a system-connected or paired device whose data matches the A2DP id, and
        /// finally a scan. It then builds the IBleDevice, waits the switch delay and syncs.
        /// </summary>
        private async Task ConnectPeripheral()
        {
            if (_connectCancellationTokenSource == null)
            {
                _connectCancellationTokenSource = new CancellationTokenSource();
            }

            try
            {
                try
                {
                    var cancellationToken = _connectCancellationTokenSource.Token;

                    // Set before any await, so a cancel or change event arriving during the search
                    // sees a connect in progress.
                    Status = AppStatus.Connecting;
                    ConnectStatus = Models.ConnectStatus.Connecting;

                    _productInfo = AppSettings.Current.GetProductInfo(_a2dpDeviceId);
                    if (_productInfo == null)
                    {
                        _productInfo = await ConnectToSystemConnectedPeripheral(cancellationToken);
                        if (_productInfo == null)
                        {
                            if (!await ScanPeripheral(cancellationToken))
                            {
                                Log.Info("Peripheral not found");
                                ConnectStatus = Models.ConnectStatus.Disconnected;
                                Status = AppStatus.ConnectionFailed;
                                return;
                            }

                            Log.Info($"Connecting to scanned peripheral {_productInfo.DeviceId}");
                            await ConnectPeripheralInternal(cancellationToken);
                        }
                    }
                    else
                    {
                        Log.Info($"Connecting to known peripheral {_productInfo.DeviceId}");
                        await ConnectPeripheralInternal(cancellationToken);
                    }

                    Log.Info("Peripheral connected ");
                    // Attaching is the last step that CancelConnect, Sleep and the change handler
                    // still abort; once ConnectStatus is Connected they leave the connection
                    // alone.
                    ConnectStatus = Models.ConnectStatus.Attaching;
                    _bleDevice = await _bleDeviceFactory.Create(_productInfo, _peripheral, cancellationToken);
                    ConnectStatus = Models.ConnectStatus.Connected;

                    // Keeps Status at Connecting for the switch delay, 750 ms by default. A cancel
                    // during the delay throws from Task.Delay, and the explicit check below covers
                    // a delay of 0.
                    if (_connectedSwitchDelay > 0)
                    {
                        await Task.Delay(_connectedSwitchDelay, cancellationToken);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    // Saved only after success, so later connects to this A2DP id take the
                    // stored-info path.
                    Status = AppStatus.Connected;
                    AppSettings.Current.AddProductInfo(_productInfo);
                    await _bleDevice.Sync();
                }
                catch (OperationCanceledException)
                {
                    // Both catches reset the statuses only while still Connecting, so a state
                    // already set by CancelConnect or a handler is kept. Cancellation leads back
                    // to WaitStartConnect and any other error to ConnectionFailed.
                    Log.Info("Connection Cancelled");
                    await DisconnectPeripheral();
                    if (Status == AppStatus.Connecting)
                    {
                        ConnectStatus = Models.ConnectStatus.Disconnected;
                        Status = AppStatus.WaitStartConnect;
                    }
                }
                catch (Exception e)
                {
                    Log.Info("Connection Failed");
                    Log.Exception(e, nameof(ConnectPeripheral));
                    await DisconnectPeripheral();

                    if (Status == AppStatus.Connecting)
                    {
                        ConnectStatus = Models.ConnectStatus.Disconnected;
                        Status = AppStatus.ConnectionFailed;
                    }
                }
            }
            finally
            {
                // Disposed after every attempt, so the next attempt starts with a fresh source and
                // no leftover timeout.
                Utils.Dispose(ref _connectCancellationTokenSource);
            }
        }

        /// <summary>
        /// Searches the devices the OS already has connected or paired for one missing from the
        /// saved list. Each candidate is connected and its product info service read; unless it
        /// matches, it is disconnected before the next is tried. Only non-Android platforms filter
        /// the OS list by the service UUID.
        /// </summary>
        private async Task<AdvertiseProductInfo> ConnectToSystemConnectedPeripheral(CancellationToken cancellationToken)
        {
            IReadOnlyList<AdvertiseProductInfo> knownDevices = AppSettings.Current.GetProductInfos();
            var serviceId = UuidAttribute.UuidOf<ProductInfoService>();
            Guid[] serviceUuids = null;
            if (Device.RuntimePlatform != Device.Android)
            {
                serviceUuids = new Guid[]
                {
                    UuidAttribute.UuidOf<ProductInfoService>()
                };
            }

            foreach (var dev in _ble.Adapter.GetSystemConnectedOrPairedDevices(serviceUuids))
            {
                if (knownDevices.All(d => d.DeviceId != dev.Id))
                {
                    try
                    {
                        Log.Info($"ConnectToSystemConnectedPeripheral {dev.Id} {dev.Name}");
                        await _ble.Adapter.ConnectToDeviceAsync(dev, new ConnectParameters(false, true), cancellationToken);
                        var service = await dev.GetServiceAsync(serviceId);
                        var characteristic = await service.GetCharacteristicAsync(Uuid.Velromex(0x1ED3));
                        var specific = await characteristic.ReadAsync(cancellationToken);
                        // Matches when bytes 0 to 2 of the parsed address equal bytes 3 to 5 of
                        // the A2DP id; a null read or failed parse moves on to the next device.
                        if (specific != null && HpSpecificData.TryParse(specific, out var hpSpecific)
                            && hpSpecific.BdAddress[0] == _a2dpDeviceId[3]
                            && hpSpecific.BdAddress[1] == _a2dpDeviceId[4]
                            && hpSpecific.BdAddress[2] == _a2dpDeviceId[5])
                        {
                            // The A2DP id is stored as the address, so once saved, this info is
                            // found again by that id.
                            var pi = new AdvertiseProductInfo
                            {
                                DeviceId = dev.Id,
                                LocalName = dev.Name,
                                ProductId = hpSpecific.ProductId,
                                Version = hpSpecific.Version,
                                ProductImageId = hpSpecific.ProductImageId,
                                BdAddress = _a2dpDeviceId
                            };

                            Log.Info($"ConnectToSystemConnectedPeripheral Peripheral connected");
                            // The peripheral stays connected and is handed back through the field,
                            // so ConnectPeripheral skips ConnectPeripheralInternal on this path.
                            _peripheral = dev;
                            return pi;
                        }

                        await _ble.Adapter.DisconnectDeviceAsync(dev);
                    }
                    catch (Exception e)
                    {
                        Log.Exception(e, "ConnectToSystemConnectedPeripheral");
                        await _ble.Adapter.DisconnectDeviceAsync(dev);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Fills _productInfo, and _peripheral when a scan finds one. It returns false only when
        /// both the scanner's known-device lookup and the scan come up empty.
        /// </summary>
        private async Task<bool> ScanPeripheral(CancellationToken cancellationToken)
        {
            using (var scanner = new DeviceScanner(_ble.Adapter))
            {
                _productInfo = scanner.GetKnownDevice(_a2dpDeviceId);
                if (_productInfo == null)
                {
                    int[] timeouts = new int[] { 3000, 15000, 30000 };
                    (_peripheral, _productInfo) = await scanner.ScanDevice(_a2dpDeviceId, timeouts, cancellationToken);
                    // This Android-only 500 ms pause runs before the result check, so it also
                    // follows a failed scan, and it honours cancellation.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        await Task.Delay(500, cancellationToken);
                    }
                    if (_productInfo == null)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Tries up to three times with a 1 s pause after each failure, so a device that never
        /// answers costs three attempts plus about 3 s of pauses before the exception. A cancelled
        /// connect is caught like any error, but the following Task.Delay on the cancelled token
        /// throws OperationCanceledException, which ConnectPeripheral handles as a cancel.
        /// </summary>
        private async Task ConnectPeripheralInternal(CancellationToken cancellationToken)
        {
            for (int retry = 0; retry < 3; ++retry)
            {
                try
                {
                    ConnectParameters param = new ConnectParameters(false, true);
                    // Without a handle it connects by the saved device id, and keeps the returned
                    // handle for later retries.
                    if (_peripheral == null)
                    {
                        _peripheral = await _ble.Adapter.ConnectToKnownDeviceAsync(_productInfo.DeviceId, param, cancellationToken);
                    }
                    else
                    {
                        await _ble.Adapter.ConnectToDeviceAsync(_peripheral, param, cancellationToken);
                    }
                    return;
                }
                catch (Exception e)
                {
                    Log.Exception(e, nameof(ConnectPeripheralInternal));
                }
                await Task.Delay(1000, cancellationToken);
            }
            throw new Exception("Connection Failed (too many failed)");
        }

        /// <summary>
        /// Detaches the BLE device before dropping the link. Disconnect errors are only logged, and
        /// clearing the switch delay makes later connects skip the wait unless StartConnectSequence
        /// sets it again.
        /// </summary>
        private async Task DisconnectPeripheral()
        {
            if (_bleDevice != null)
            {
                await _bleDevice.Detach();
                _bleDevice = null;
            }

            if (_peripheral != null)
            {
                if (_peripheral.State != DeviceState.Disconnected)
                {
                    try
                    {
                        await _ble.Adapter.DisconnectDeviceAsync(_peripheral);
                    }
                    catch (Exception e)
                    {
                        Log.Exception(e, nameof(DisconnectPeripheral));
                    }
                }
            }
            _peripheral = null;
            _productInfo = null;
            _connectedSwitchDelay = 0;
        }

        /// <summary>
        /// Losses of other devices are ignored. The reconnect decision is taken before teardown:
        /// only a fully connected link lost while the app runs reconnects, and with no switch
        /// delay; otherwise it returns to WaitStartConnect.
        /// </summary>
        private async void adapter_DeviceLost(object sender, DeviceEventArgs e)
        {
            if (e.Device == _peripheral)
            {
                Log.Info("Peripheral disconnected");
                bool retry = (ConnectStatus == Models.ConnectStatus.Connected)
                    && (Status == AppStatus.Connected)
                    && _runApp;

                await DisconnectPeripheral();

                // Listener errors are logged so the status update below still runs.
                try
                {
                    Disconnected?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, nameof(adapter_DeviceLost));
                }

                if (retry)
                {
                    StartConnectSequence(0);
                }
                else
                {
                    ConnectStatus = Models.ConnectStatus.Disconnected;
                    Status = AppStatus.WaitStartConnect;
                }
            }
        }

        /// <summary>
        /// Cancels the token, then polls every 100 ms for up to 1.5 s for ConnectPeripheral's catch
        /// to leave Connecting or Attaching; if it has not, the link is torn down here. It does
        /// nothing when no source exists.
        /// </summary>
        public async Task CancelConnect()
        {
            if (!_connectCancelling)
            {
                if (_connectCancellationTokenSource != null)
                {
                    try
                    {
                        _connectCancelling = true;
                        // Passing true makes Cancel rethrow the first callback exception; the
                        // finally still clears the guard.
                        _connectCancellationTokenSource?.Cancel(true);
                        int t = Environment.TickCount;

                        while (Environment.TickCount - t < 1500
                            && (ConnectStatus == Models.ConnectStatus.Connecting
                                || ConnectStatus == Models.ConnectStatus.Attaching))
                        {
                            await Task.Delay(100);
                        }

                        if (ConnectStatus == Models.ConnectStatus.Connecting
                            || ConnectStatus == Models.ConnectStatus.Attaching)
                        {
                            await DisconnectPeripheral();
                            if (Status == AppStatus.Connecting)
                            {
                                ConnectStatus = Models.ConnectStatus.Disconnected;
                                Status = AppStatus.WaitStartConnect;
                            }
                        }
                    }
                    finally
                    {
                        _connectCancelling = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only acts while Connected. A2DP is dropped as well only on Android and when asked; the
        /// BLE link is dropped in every case.
        /// </summary>
        public async Task Disconnect(bool withA2dp)
        {
            if (Status == AppStatus.Connected)
            {
                Status = AppStatus.Disconnecting;
                ConnectStatus = Models.ConnectStatus.Disconnecting;
                if (CanBluetoothConnect && withA2dp)
                {
                    await _a2dpService.Disconnect();
                }
                await DisconnectPeripheral();
                ConnectStatus = Models.ConnectStatus.Disconnected;
                Status = AppStatus.WaitStartConnect;
            }
        }

        /// <summary>
        /// Both status setters fire their event only on a real change and post it to the main
        /// thread. Handlers get no payload and read the property when they run, so it may already
        /// hold a later value.
        /// </summary>
        public AppStatus Status
        {
            get { return _appStatus; }
            private set
            {
                if (value != _appStatus)
                {
                    _appStatus = value;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        AppStatusChanged?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
        }

        public ConnectStatus ConnectStatus
        {
            get { return _connectStatus; }
            private set
            {
                if (value != _connectStatus)
                {
                    _connectStatus = value;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ConnectStatusChanged?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
        }

        public IBleDevice BleDevice => _bleDevice;

        /// <summary>
        /// Builds a new HpProductInfo on each read from the current peripheral's info, which
        /// DisconnectPeripheral clears.
        /// </summary>
        public HpProductInfo ProductInfo => new HpProductInfo
            {
                ProductId = _productInfo.ProductId,
                ImageId = _productInfo.ProductImageId
            };

        /// <summary>
        /// Disconnects, resets stored settings, then pads the whole call to at least 3 s. For
        /// example, if the first two steps took 1200 ms, it waits another 1800 ms before returning
        /// to WaitStartConnect.
        /// </summary>
        public async Task Reset()
        {
            int start = Environment.TickCount;
            ConnectStatus = Models.ConnectStatus.Disconnecting;
            await DisconnectPeripheral();
            await AppSettings.Current.Reset();
            int ms = 3000 - (Environment.TickCount - start);
            if (ms > 0)
            {
                await Task.Delay(ms);
            }
            ConnectStatus = Models.ConnectStatus.Disconnected;
            Status = AppStatus.WaitStartConnect;
        }
    }
}
