namespace Velromex.Ble
{
    /// <summary>
    /// ANCステータスの定義
    /// </summary>
    public enum AncStatus
    {
        /// <summary>
        /// 不明
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// ANC Off
        /// </summary>
        Off = 0x00,

        /// <summary>
        /// ANC On
        /// </summary>
        On = 0x01,

        /// <summary>
        /// Hear Through
        /// </summary>
        HearThrough = 0x02,
    }
}
