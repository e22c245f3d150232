using Android.Bluetooth;

namespace Com.Velromex.Btlib
{
    /// <summary>
    /// BluetoothDeviceの非公開APIを呼び出す
    /// </summary>
    public static class BtDeviceProxy
    {
        /// <summary>
        /// 進行中のボンディングを中止する
        /// </summary>
        public static bool CancelBondProcess(BluetoothDevice device) =>
            global::Velromex.Bluetooth.HiddenApi.Call(device, "cancelBondProcess");
    }
}
