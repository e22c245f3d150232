// Replacement for Plugin.BLE's implementation (Plugin.BLE is not served here): the phone's BLE radio,
// working over the simulated headset. Events reach the app on the phone's main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Simulator;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    class BluetoothLE : IBluetoothLE
    {
        BluetoothState _state;

        public BluetoothLE()
        {
            Phone.BluetoothChanged += (s, e) =>
            {
                var old = _state;
                _state = State;
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs(old, _state));
            };
        }

        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        /// <summary>
        /// Only On or Off are reported here, based on the phone's Bluetooth switch; Plugin.BLE also
        /// reports platform states such as TurningOn, TurningOff, Unavailable or Unauthorized.
        /// </summary>
        public BluetoothState State => Phone.Current.Bluetooth ? BluetoothState.On : BluetoothState.Off;

        public IAdapter Adapter { get; } = new Adapter();

        public void Initialize() => _state = State;
    }

    class Adapter : IAdapter
    {
        readonly Dictionary<Guid, Device> _devices = new Dictionary<Guid, Device>();
        CancellationTokenSource _scan;

        public Adapter()
        {
            Phone.BleLinkLost += (s, e) =>
            {
                foreach (var device in _devices.Values.Where(d => d.State == DeviceState.Connected).ToList())
                {
                    device.State = DeviceState.Disconnected;
                    DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = "Link lost" });
                }
            };
        }

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get; private set; }

        public int ScanTimeout { get; set; } = 10000;

        public ScanMode ScanMode { get; set; }

        static Headset Headset => Phone.Current.Bluetooth ? Phone.Current.Headset : null;

        Device DeviceFor(Headset headset)
        {
            if (!_devices.TryGetValue(headset.BleId, out var device))
            {
                _devices[headset.BleId] = device = new Device(headset.BleId, headset.BleName);
            }
            device.Records = new List<AdvertisementRecord>
            {
                new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, System.Text.Encoding.UTF8.GetBytes(headset.BleName)),
                new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, headset.ManufacturerData),
            };
            return device;
        }

        /// <summary>
        /// Reports the headset's advertisements every half second until the timeout, a stop or a cancel.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            if (IsScanning)
            {
                // A second start while scanning throws here, whereas Plugin.BLE's adapter returns
                // without starting another scan.
                throw new InvalidOperationException("Already scanning");
            }
            var scan = _scan = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            IsScanning = true;
            var end = DateTime.UtcNow.AddMilliseconds(ScanTimeout);
            try
            {
                // serviceUuids, allowDuplicatesKey and ScanMode play no part in this loop, whereas
                // Plugin.BLE passes the service filter and scan mode on to the platform scanner.
                while (DateTime.UtcNow < end)
                {
                    await Task.Delay(Math.Max(1, Math.Min(500, (int)(end - DateTime.UtcNow).TotalMilliseconds)), scan.Token);
                    var headset = Headset;
                    if (headset != null && headset.Advertising)
                    {
                        var device = DeviceFor(headset);
                        if (deviceFilter?.Invoke(device) ?? true)
                        {
                            DeviceAdvertised?.Invoke(this, new DeviceEventArgs { Device = device });
                        }
                    }
                }
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                if (_scan == scan)
                {
                    IsScanning = false;
                    _scan = null;
                }
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            _scan?.Cancel();
            _scan = null;
            IsScanning = false;
            return Task.CompletedTask;
        }

        public async Task ConnectToDeviceAsync(IDevice device, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            var target = (Device)device;
            target.State = DeviceState.Connecting;
            try
            {
                // connectParameters is ignored here, whereas Plugin.BLE on Android passes its
                // AutoConnect flag to the GATT connection.
                await Task.Delay(100, cancellationToken);
                var headset = Headset;
                if (headset == null || !headset.InRange || headset.BleId != target.Id)
                {
                    throw new DeviceConnectionException(target.Id, target.Name, "Device not reachable");
                }
                headset.BleConnected = true;
                target.State = DeviceState.Connected;
            }
            finally
            {
                if (target.State == DeviceState.Connecting)
                {
                    target.State = DeviceState.Disconnected;
                }
            }
        }

        public async Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default, CancellationToken cancellationToken = default)
        {
            if (!_devices.TryGetValue(deviceGuid, out var device))
            {
                _devices[deviceGuid] = device = new Device(deviceGuid, null);
            }
            await ConnectToDeviceAsync(device, connectParameters, cancellationToken);
            return device;
        }

        public async Task DisconnectDeviceAsync(IDevice device)
        {
            await Task.Yield();
            var target = (Device)device;
            if (target.State == DeviceState.Connected && Phone.Current.Headset?.BleId == target.Id)
            {
                Phone.Current.Headset.BleConnected = false;
            }
            target.State = DeviceState.Disconnected;
        }

        /// <summary>
        /// The headset when the phone's system knows its BLE side (connected or bonded).
        /// </summary>
        public IList<IDevice> GetSystemConnectedOrPairedDevices(Guid[] services = null)
        {
            var headset = Headset;
            return headset != null && headset.BleInSystemList ? new List<IDevice> { DeviceFor(headset) } : new List<IDevice>();
        }
    }

    class Device : IDevice
    {
        public Device(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public Guid Id { get; }

        public string Name { get; }

        public DeviceState State { get; set; }

        internal List<AdvertisementRecord> Records = new List<AdvertisementRecord>();

        public IList<AdvertisementRecord> AdvertisementRecords => Records;

        internal Headset Headset => State == DeviceState.Connected && Phone.Current.Headset?.BleId == Id ? Phone.Current.Headset : null;

        public async Task<IList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            await Task.Delay(10, cancellationToken);
            var headset = Headset ?? throw new DeviceConnectionException(Id, Name, "Device not connected");
            // Each call builds new Service objects, whereas Plugin.BLE keeps a device's discovered
            // services and returns the same objects again.
            return headset.Gatt.Select(s => (IService)new Service(this, s.Key, s.Value)).ToList();
        }

        public async Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) =>
            (await GetServicesAsync(cancellationToken)).FirstOrDefault(s => s.Id == id);
    }

    class Service : IService
    {
        readonly Headset.Characteristic[] _characteristics;

        public Service(Device device, Guid id, Headset.Characteristic[] characteristics)
        {
            Device = device;
            Id = id;
            _characteristics = characteristics;
        }

        public Guid Id { get; }

        public IDevice Device { get; }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            var found = _characteristics.FirstOrDefault(c => c.Id == id);
            // Each call builds a new Characteristic, so its Value and any ValueUpdated handlers
            // belong only to that object; Plugin.BLE returns the characteristic objects it has
            // already discovered.
            return Task.FromResult<ICharacteristic>(found == null ? null : new Characteristic(this, found));
        }
    }

    class Characteristic : ICharacteristic
    {
        readonly Headset.Characteristic _gatt;
        Headset _watched;

        public Characteristic(Service service, Headset.Characteristic gatt)
        {
            Service = service;
            _gatt = gatt;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id => _gatt.Id;

        public IService Service { get; }

        public byte[] Value { get; private set; } = new byte[0];

        public bool CanRead => _gatt.CanRead;

        public bool CanWrite => _gatt.CanWrite;

        public bool CanUpdate => _gatt.CanNotify;

        Headset Headset => ((Device)Service.Device).Headset;

        public async Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            await Task.Delay(5, cancellationToken);
            if (Headset == null || !CanRead)
            {
                // An unreadable characteristic gives CharacteristicReadException here, whereas
                // Plugin.BLE throws InvalidOperationException for that case.
                throw new CharacteristicReadException($"Can not read {Id}");
            }
            return Value = _gatt.Read();
        }

        public async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            await Task.Delay(5, cancellationToken);
            if (Headset == null || !CanWrite)
            {
                throw new InvalidOperationException($"Can not write {Id}");
            }
            _gatt.Write(data);
            return true;
        }

        public Task StartUpdatesAsync()
        {
            var headset = Headset ?? throw new InvalidOperationException("Device not connected");
            if (!CanUpdate)
            {
                throw new InvalidOperationException($"{Id} does not notify");
            }
            if (_watched == null)
            {
                _watched = headset;
                _watched.Notified += OnNotified;
            }
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            if (_watched != null)
            {
                _watched.Notified -= OnNotified;
                _watched = null;
            }
            return Task.CompletedTask;
        }

        void OnNotified(Guid service, Guid characteristic, byte[] value)
        {
            if (characteristic == Id && service == Service.Id)
            {
                Phone.Dispatch(() =>
                {
                    if (_watched != null && Headset != null)
                    {
                        Value = value;
                        ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
                    }
                });
            }
        }
    }
}
