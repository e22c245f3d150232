namespace Velromex.Ble
{
    /// <summary>
    /// アラート種別の型
    /// </summary>
    public enum AlertType
    {
        /// <summary>
        /// 閉じる
        /// </summary>
        Close = 0,

        /// <summary>
        /// 再生エラー（メディア側のエラー・一時停止中）
        /// </summary>
        PlaybackError = 1,

        /// <summary>
        /// 音量が推奨値を越えた
        /// </summary>
        VolumeRaisedOverRecommendedLevel = 2,

        /// <summary>
        /// 長時間大音量暴露状態
        /// </summary>
        ProlongedHighVolumeExposure = 3,

        /// <summary>
        /// 残量少で警告
        /// </summary>
        LowBattery = 4,

        /// <summary>
        /// 残量ゼロで自動電源OFF（警告表示）
        /// </summary>
        NoBatteryToBeShutdown = 5,

        /// <summary>
        /// 高温
        /// </summary>
        HighTemperature = 6,

        /// <summary>
        /// 高温のため自動電源OFF（パワーダウン）（警告表示）
        /// </summary>
        HighTemperatureToBeShutdown = 7,

        /// <summary>
        /// 低温
        /// </summary>
        LowTemperature = 8,

        /// <summary>
        /// 低温のため自動電源OFF（パワーダウン）（警告表示）
        /// </summary>
        LowTemperatureToBeShutdown = 9,
    }
}
