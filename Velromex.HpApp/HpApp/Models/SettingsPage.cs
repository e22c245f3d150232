namespace Velromex.HpApp.Models
{
    /// <summary>
    /// 設定画面で開くページを指定
    /// </summary>
    public enum SettingsPage
    {
        /// <summary>
        /// Bluetooth設定
        /// </summary>
        Bluetooth
    }
}
