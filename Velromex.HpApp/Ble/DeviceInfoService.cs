/*
 * Reads four string characteristics from the device information service during Sync and exposes
 * them as properties that start out empty. The reads run one after another, and each is followed
 * by its own property-changed notification. If a read throws, the properties after it keep their
 * previous values.
 */
using System;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;

using Velromex;

namespace Velromex.Ble
{
    [BleUuidAttribute(0x180a)]
    class DeviceInfoService : BleService, IDeviceInfoService
    {
        public DeviceInfoService(BleDevice device) :
            base(device)
        {}

        public string ManufacturerName { get; private set; } = "";
        public string ModelName { get; private set; } = "";
        public string FirmwareRevision { get; private set; } = "";
        public string SoftwareRevision { get; private set; } = "";

        internal override async Task Sync()
        {
            var v = await ReadCharacteristicString(Uuid.Ble(0x2a29));
            ManufacturerName = v; CallPropertyChanged("ManufacturerName");
            v = await ReadCharacteristicString(Uuid.Ble(0x2a24));
            ModelName = v; CallPropertyChanged("ModelName");
            v = await ReadCharacteristicString(Uuid.Ble(0x2a26));
            FirmwareRevision = v; CallPropertyChanged("FirmwareRevision");
            v = await ReadCharacteristicString(Uuid.Ble(0x2a28));
            SoftwareRevision = v; CallPropertyChanged("SoftwareRevision");
        }
    }
}
