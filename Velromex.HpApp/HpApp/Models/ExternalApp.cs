namespace Velromex.HpApp.Models
{
    /// <summary>
    /// 他アプリの定義.
    /// </summary>
    public enum ExternalApp
    {
        /// <summary>
        /// Google Assistant
        /// </summary>
        GoogleAssistant
    }
}
