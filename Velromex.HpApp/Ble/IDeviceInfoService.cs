using System.ComponentModel;

namespace Velromex.Ble
{
    /// <summary>
    /// 標準デバイス情報サービス UUID: 0x180A
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IDeviceInfoService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        /// <summary>
        /// Manufacturer Name String
        /// </summary>
        string ManufacturerName { get; }

        /// <summary>
        /// Model Number String
        /// </summary>
        string ModelName { get; }

        /// <summary>
        /// Firmware Revision String
        /// </summary>
        string FirmwareRevision { get; }

        /// <summary>
        /// Software Revision String
        /// </summary>
        string SoftwareRevision { get; }
    }
}
