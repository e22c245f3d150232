/*
 * Holds the shared, settable resource manager and culture that TranslateExtension reads; both stay
 * null until something assigns them.
 */
using System.Globalization;
using System.Resources;

namespace Velromex
{
    /// <summary>
    /// 画面の文言を引くリソースとカルチャ。
    /// </summary>
    public static class Localize
    {
        public static ResourceManager LocalizeManager { get; set; }

        public static CultureInfo Culture { get; set; }
    }
}
