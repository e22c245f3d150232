using System.Diagnostics.CodeAnalysis;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// メニュー項目定義.
    /// </summary>
    public enum MenuItems
    {
        /// <summary>
        /// 使い方
        /// </summary>
        [SuppressMessage("Globalization", "CA1303:Do not suppress translatable strings", Justification = "JPの独自性を含むブランドで確定したリソースであるため")]
        HowToUse = 0,

        /// <summary>
        /// Googleアシスタント
        /// </summary>
        [SuppressMessage("Globalization", "CA1303:Do not suppress translatable strings", Justification = "JPの独自性を含むブランドで確定したリソースであるため")]
        GoogleAssistant = 1,
    }
}
