/*
 * Implements the BLE device factory with fixed results: creation completes immediately with a null
 * device, and no Bluetooth address is ever reported as known.
 */
using System.Threading;
using System.Threading.Tasks;
using Velromex.Ble;
using Plugin.BLE.Abstractions.Contracts;

namespace Velromex.HpApp.Models
{
	class DesignTime_BleDeviceFactory : IBleDeviceFactory
	{
		public Task<IBleDevice> Create(AdvertiseProductInfo productInfo, IDevice peripheral, CancellationToken cancellationToken)
		{
			return Task.FromResult<IBleDevice>(null);
		}

		public bool IsKnownBdAddress(byte[] bdAddress)
		{
			return false;
		}
	}
}
