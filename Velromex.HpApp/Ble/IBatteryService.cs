using System;
using System.ComponentModel;

namespace Velromex.Ble
{
    /// <summary>
    /// 標準バッテリーサービス（BLE 4.0）UUID 0x180F
    /// </summary>
    internal interface IBatteryService : IBleService, INotifyPropertyChanged
    {
        /// <summary>
        /// バッテリー残量の変更時のイベント
        /// </summary>
        event EventHandler LevelChanged;

        /// <summary>
        /// バッテリー残量。0をEmpty、100をFull（単位：%）
        /// </summary>
        /// <value>バッテリー残量</value>
        int Level { get; }
    }
}
