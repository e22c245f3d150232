/*
 * Scans BLE advertisements through a Plugin.BLE adapter to find the device whose six-byte BD
 * address matches a target. ScanDevice attaches handlers and runs one scan attempt for each entry
 * in timeouts. After each attempt it stops the adapter, and it quits once a match is found.
 * adapter_DeviceAdvertised checks each advertisement for a local name, manufacturer data and the
 * Velromex company ID. It records every parsed device in a static known-device table and every
 * rejected one in a static ignore set, so later scans skip both. A match fills _foundDevice and
 * completes _completion, which ends the current wait early.
 */
namespace Velromex.HpApp.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Velromex.Ble;
    using Plugin.BLE.Abstractions;
    using Plugin.BLE.Abstractions.Contracts;
    using Plugin.BLE.Abstractions.EventArgs;

    internal class DeviceScanner : IDisposable
    {
        /// <summary>
        /// Static, so rejected device IDs stay skipped across all scanner instances for the life of
        /// the process.
        /// </summary>
        private static HashSet<Guid> _ignoredDevices = new HashSet<Guid>();

        /// <summary>
        /// Static table of every parsed product advertisement, keyed by device ID and shared by all
        /// instances.
        /// </summary>
        private static Dictionary<Guid, AdvertiseProductInfo> _knownDevices = new Dictionary<Guid, AdvertiseProductInfo>();

        private IAdapter _adapter;

        private bool _searching;

        /// <summary>
        /// Six-byte target address. Bytes 3 to 5 are compared with the advertisement, and bytes 0
        /// to 2 become the prefix of each stored address.
        /// </summary>
        private byte[] _searchAddress;

        private IDevice _foundDevice;

        private AdvertiseProductInfo _productInfo;

        /// <summary>
        /// Completed by the advertisement handler on a match so the wait in ScanDevice ends without
        /// waiting for the scan timeout.
        /// </summary>
        private TaskCompletionSource<bool> _completion;

        public DeviceScanner(IAdapter adapter)
        {
            _adapter = adapter;
        }

        public void Dispose()
        {
            try
            {
                if (_adapter.IsScanning)
                {
                    // Dispose cannot await, so it waits for the stop task and any failure is only
                    // logged.
                    _adapter.StopScanningForDevicesAsync().Wait();
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        /// <summary>
        /// Compares all six bytes of the stored address, whose first three bytes came from the
        /// address searched at the time it was recorded.
        /// </summary>
        public bool IsKnownDevice(byte[] bdAddress)
            => _knownDevices.Any(kv => kv.Value.BdAddress.SequenceEqual(bdAddress));

        public AdvertiseProductInfo GetKnownDevice(byte[] bdAddress)
            => _knownDevices.Values.FirstOrDefault(v => v.BdAddress.SequenceEqual(bdAddress));

        /// <summary>
        /// 指定したBDアドレスを持ったデバイスを検索して返す
        /// </summary>
        /// <param name="bdAddress">BDアドレス</param>
        /// <param name="timeouts">検索タイムアウト</param>
        /// <returns><c>IDevice</c>と<c>AdvertiseProductInfo</c></returns>
        public async Task<(IDevice, AdvertiseProductInfo)> ScanDevice(byte[] bdAddress, int[] timeouts, CancellationToken cancellationToken)
        {
            // A call made while _searching is set throws InvalidOperationException.
            if (_searching)
            {
                throw new InvalidOperationException();
            }
            _searching = true;
            _searchAddress = bdAddress;
            _foundDevice = null;
            _productInfo = null;
            // Handlers are attached before any scan starts, and the finally block detaches them on
            // every exit path.
            _adapter.DeviceAdvertised += adapter_DeviceAdvertised;
            _adapter.ScanTimeoutElapsed += adapter_ScanTimeoutElapsed;
            _adapter.ScanMode = ScanMode.LowLatency;
            try
            {
                for (int i = 0; i < timeouts.Length; i++)
                {
                    try
                    {
                        var timeout = timeouts[i];
                        // A non-positive entry means 30000 ms. For example, timeouts {5000, 0}
                        // gives a 5 s attempt and then a 30 s attempt.
                        _adapter.ScanTimeout = timeout > 0 ? timeout : 30000;
                        _completion = new TaskCompletionSource<bool>();
                        // WhenAny returns when the scan task ends or when a match completes
                        // _completion; it does not rethrow the scan task's own failure.
                        await Task.WhenAny(_adapter.StartScanningForDevicesAsync(cancellationToken: cancellationToken), _completion.Task);
                        // After a match the scan is still running, so it is stopped and polled
                        // every 100 ms until idle before the next attempt or return.
                        if (_adapter.IsScanning)
                        {
                            await _adapter.StopScanningForDevicesAsync();
                            while (_adapter.IsScanning)
                            {
                                await Task.Delay(100); // 念の為
                            }
                        }
                        if (_foundDevice != null)
                        {
                            break;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Cancellation ends the whole search at once, without trying the remaining
                        // timeouts.
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Other failures are logged and the next timeout is tried.
                        Log.Exception(e);
                        // 最後も失敗で例外発生したらそのまま例外を投げる
                        if (i == timeouts.Length - 1)
                        {
                            throw;
                        }
                    }
                }
                // If no attempt found the device, both items are null.
                return (_foundDevice, _productInfo);
            }
            finally
            {
                _adapter.DeviceAdvertised -= adapter_DeviceAdvertised;
                _adapter.ScanTimeoutElapsed -= adapter_ScanTimeoutElapsed;
            }
        }

        private void adapter_DeviceAdvertised(object sender, DeviceEventArgs e)
        {
            var dev = e.Device;
            if (_foundDevice != null || // もう確定済みなら何もしない
                _ignoredDevices.Contains(dev.Id) || // 一度見つけて「違う」と判断したものも何もしない
                _knownDevices.Any(kv => kv.Value.DeviceId == dev.Id) // 通信済みデバイスも何もしない
                )
            {
                return;
            }
            // The name is the CompleteLocalName record converted with ToUtf8String; it is null
            // when no such record exists.
            var devName = dev.AdvertisementRecords.FirstOrDefault(r => r.Type == AdvertisementRecordType.CompleteLocalName)?.Data.ToUtf8String();
            var ad = dev.AdvertisementRecords.FirstOrDefault(r => r.Type == AdvertisementRecordType.ManufacturerSpecificData);
            // Not added to the ignore set, because a later advertisement from the same device may
            // carry the missing records.
            if (devName == null || ad == null)
            {
                // 条件満たさず: ignoredにしないで次を待つ
                return;
            }

            HpSpecificData data;
            // Unparseable data or another company ID marks the device as ignored for all later
            // advertisements and scans.
            if (!HpSpecificData.TryParse(ad.Data, out data) || data.CompanyId != HpSpecificData.VelromexCompanyId)
            {
                // 違うデバイス
                _ignoredDevices.Add(dev.Id);
                return;
            }
            var productInfo = new AdvertiseProductInfo
            {
                DeviceId = dev.Id,
                LocalName = devName,
                ProductId = data.ProductId,
                Version = data.Version,
                ProductImageId = data.ProductImageId,
                // The advertisement holds only the last three address bytes; the prefix is the
                // searched one.
                BdAddress = _searchAddress.Take(3).Concat(data.BdAddress).ToArray(),
            };
            // Recorded even when the address does not match, so the filter above skips this device
            // from now on and Add never meets the same key twice.
            _knownDevices.Add(dev.Id, productInfo);

            // BDアドレスの一致確認
            if (data.BdAddress[0] == _searchAddress[3] &&
                data.BdAddress[1] == _searchAddress[4] &&
                data.BdAddress[2] == _searchAddress[5])
            {
                Log.Info("Target device found.");
                _foundDevice = dev;
                _productInfo = productInfo;
                // TrySetResult does not throw if the completion source has already been completed.
                _completion.TrySetResult(true);
            }
            else
            {
                Log.Info($"BD Address missmatch.  {data.BdAddress.ToHexString()}");
            }
        }

        private void adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            // Only logs; the end of the scan itself is what completes the
            // StartScanningForDevicesAsync task.
            Log.Info("Scan timeout elapsed.");
        }
    }
}
