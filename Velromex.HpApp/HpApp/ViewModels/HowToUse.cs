using System.Diagnostics.CodeAnalysis;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// 使い方の画面
    /// </summary>
    [SuppressMessage("Globalization", "CA1303:Do not suppress translatable strings", Justification = "独自性を含むブランドで確定したリソースであるため")]
    public enum HowToUse
    {
        /// <summary>
        /// 音楽鑑賞
        /// </summary>
        ListenToMusic,

        /// <summary>
        /// 通話
        /// </summary>
        ToTalk,

        /// <summary>
        /// ノイズキャンセリング
        /// </summary>
        Anc,

        /// <summary>
        /// グーグルアシスタント
        /// </summary>
        GoogleAssistant,
    }
}
