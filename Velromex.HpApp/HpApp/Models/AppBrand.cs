namespace Velromex.HpApp.Models
{
    /// <summary>
    /// ブランド情報
    /// </summary>
    public enum AppBrand
    {
        /// <summary>
        /// Onkyoブランド
        /// </summary>
        Velromex,

        /// <summary>
        /// Integraブランド
        /// </summary>
        Integra,

        /// <summary>
        /// Pioneerブランド
        /// </summary>
        Pioneer,
    }
}
