/*
 * Reads the vendor product information: a brand string that must be present and an update number
 * that may be missing.
 */
using System;
using System.Threading.Tasks;

using Plugin.BLE.Abstractions.Contracts;

using Velromex;

namespace Velromex.Ble
{
    [VelromexUuidAttribute(0x1ed0)]
    class ProductInfoService : BleService, IProductInfoService
    {
        public ProductInfoService(BleDevice device) :
            base(device)
        {}

        public string BrandName { get; private set; } = "";
        public int UpdateNumber { get; private set; }

        internal override async Task Sync()
        {
            var v = await ReadCharacteristicString(Uuid.Velromex(0x1ed1));
            BrandName = v;
            CallPropertyChanged("BrandName");

            try
            {
                // Optional
                var ret = await ReadCharacteristic(Uuid.Velromex(0x1ED2));
                // With the defaulting GetByte, an empty payload yields 0; if the characteristic is
                // absent, the exception below is swallowed and UpdateNumber keeps its previous
                // value.
                UpdateNumber = ret.GetByte(0);
                CallPropertyChanged("UpdateNumber");
            }
            catch(NoCharacteristicException)
            {}
        }
    }
}
