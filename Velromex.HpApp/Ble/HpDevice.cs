/*
 * Defines the headset device type. ProductCode is what the factory compares with the advertised
 * product id. ScanService is the same vendor UUID that ProductInfoService is tagged with.
 * AttachServices wires up the device info, battery, product info and control services in that
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;

using Velromex;

namespace Velromex.Ble
{
    class HpDevice : BleDevice
    {
        public static readonly byte ProductCode = 2;
        public static readonly Guid ScanService = Uuid.Velromex(0x1ed0);

        protected override async Task AttachServices(IList<IService> bleServices, CancellationToken cancellationToken)
        {
            await AttachService<DeviceInfoService>(new DeviceInfoService(this), bleServices, cancellationToken);
            await AttachService<BatteryService>(new BatteryService(this), bleServices, cancellationToken);
            await AttachService<ProductInfoService>(new ProductInfoService(this), bleServices, cancellationToken);
            await AttachService<HpControlService>(new HpControlService(this), bleServices, cancellationToken);
        }
    }
}
