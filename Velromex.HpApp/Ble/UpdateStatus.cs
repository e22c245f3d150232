namespace Velromex.Ble
{
    /// <summary>
    /// アップデート処理のステータスの型
    /// </summary>
    public enum UpdateStatus
    {
        /// 処理中ではない状態
        None        =  0,
        /// 処理中の状態
        Updating    =  1,
        /// 一時停止中の状態
        Suspending  =  2
    }
}
