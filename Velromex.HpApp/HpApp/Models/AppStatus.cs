namespace Velromex.HpApp.Models
{
    /// <summary>
    /// アプリの状態
    /// </summary>
    public enum AppStatus
    {
        /// <summary>
        /// 起動中
        /// </summary>
        Startup,

        /// <summary>
        /// 権限不足
        /// </summary>
        NoPermission,

        /// <summary>
        /// BLE OFF
        /// </summary>
        BleOff,

        /// <summary>
        /// BLE非対応
        /// </summary>
        NoBle,

        /// <summary>
        /// 接続開始を待機中
        /// </summary>
        WaitStartConnect,

        /// <summary>
        /// デバイスに接続中
        /// </summary>
        Connecting,

        /// <summary>
        /// 接続失敗
        /// </summary>
        ConnectionFailed,

        /// <summary>
        /// デバイスに接続済み
        /// </summary>
        Connected,

        /// <summary>
        /// 切断中
        /// </summary>
        Disconnecting,
    }
}
