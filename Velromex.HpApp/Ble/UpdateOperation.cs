namespace Velromex.Ble
{
    /// <summary>
    /// アップデート処理の処理要求
    /// </summary>
    public enum UpdateOperation
    {
        /// 開始
        Start    =  1,
        /// 再開
        Resume   =  2,
        /// 一時停止
        Suspend  =  3
    }
}
