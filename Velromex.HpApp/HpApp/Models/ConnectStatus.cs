namespace Velromex.HpApp.Models
{
    /// <summary>
    /// デバイスとの接続状態
    /// </summary>
    public enum ConnectStatus
    {
        /// <summary>
        /// 未接続状態
        /// </summary>
        Disconnected,

        /// <summary>
        /// 切断中
        /// </summary>
        Disconnecting,

        /// <summary>
        /// ペアリング中
        /// </summary>
        Pairing,

        /// <summary>
        /// ペアリング済みデバイスに接続中
        /// </summary>
        ConnectingToPaired,

        /// <summary>
        /// 新規のデバイスに接続中
        /// </summary>
        Connecting,

        /// <summary>
        /// アタッチ中
        /// </summary>
        Attaching,

        /// <summary>
        /// 接続済み
        /// </summary>
        Connected,
    }
}
