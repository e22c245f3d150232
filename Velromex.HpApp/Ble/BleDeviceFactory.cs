/*
 * Decides which peripherals the app handles. IsKnownBdAddress accepts a non-null Bluetooth address
 * whose manufacturer prefix matches a fixed three-byte value. Create builds and attaches an
 * HpDevice only when the advertised product id equals HpDevice.ProductCode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;

using Velromex;

namespace Velromex.Ble
{
    public class BleDeviceFactory : IBleDeviceFactory
    {
        public static byte[] _velromexManufacturerId = new byte[] { 0x00, 0x09, 0xb0 };
        public bool IsKnownBdAddress(byte[] bdAddress)
        {
            if(bdAddress != null &&
                (BdAddress.CheckManufacturer(bdAddress, new byte[] { 0xf4, 0x0e, 0x11 }))
            )
            {
                return true;
            }
            return false;
        }

        public async Task<IBleDevice> Create(AdvertiseProductInfo productInfo, IDevice peripheral, CancellationToken cancellationToken)
        {
            if(productInfo.ProductId == HpDevice.ProductCode)
            {
                var ret = new HpDevice();
                await ret.Attach(productInfo, peripheral, cancellationToken);
                return ret;
            }

            // Any other product id throws here, so no device object is created for it.
            throw new NotSupportedException();
        }
    }
}
