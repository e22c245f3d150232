/*
 * Serves a fixed set of named colors from a table that Select_Pioneer fills. Each property getter
 * passes its own key string to GetColor, which looks it up in that table. The table starts out
 * null, so Select_Pioneer must run before the first property or GetColor call, or the lookup
 * throws NullReferenceException. Calling Select_Pioneer again replaces the whole table rather than
 * merging into it.
 */
using Xamarin.Forms;

namespace Velromex.HpApp.Resx
{
    using System.Collections.Generic;

    static internal class AppColors
    {
        /// <summary>
        /// 画面背景色
        /// </summary>
        public static Color C001
        {
            // The key string in each getter must match a key in the Select_Pioneer table exactly,
            // including case; a mismatch falls back to yellow instead of failing.
            get { return GetColor("C001"); }
        }

        /// <summary>
        /// 押下色
        /// </summary>
        public static Color C002
        {
            get { return GetColor("C002"); }
        }

        /// <summary>
        /// テキスト押下色
        /// </summary>
        public static Color C003
        {
            get { return GetColor("C003"); }
        }

        /// <summary>
        /// オーバーレイ色
        /// </summary>
        public static Color C004
        {
            get { return GetColor("C004"); }
        }

        /// <summary>
        /// テキスト色１
        /// </summary>
        public static Color Text_001
        {
            get { return GetColor("Text_001"); }
        }

        /// <summary>
        /// テキスト色２
        /// </summary>
        public static Color Text_002
        {
            get { return GetColor("Text_002"); }
        }

        /// <summary>
        /// テキスト色３
        /// </summary>
        public static Color Text_003
        {
            get { return GetColor("Text_003"); }
        }

        /// <summary>
        /// Shared by every property and by GetColor; it stays null until Select_Pioneer assigns it.
        /// </summary>
        static Dictionary<string, Color> _colors;

        /// <summary>
        /// 色情報を取得する。
        /// </summary>
        /// <param name="name">取得したい色のキー。</param>
        /// <returns>色情報。</returns>
        public static Color GetColor(string name)
        {
            // A key missing from the table yields Color.Yellow rather than an exception, so a
            // misspelled key shows up on screen instead of crashing; a null name still throws
            // ArgumentNullException from the dictionary.
            if (!_colors.TryGetValue(name, out var color))
            {
                color = Color.Yellow;
            }
            return color;
        }

        /// <summary>
        /// 機種別の配色を設定する。
        /// </summary>
        public static void Select_Pioneer()
        {
            // A new dictionary is built on each call. C004 is the only entry with alpha below 255
            // (153 of 255, about 60% opaque); all the other entries are fully opaque.
            _colors = new Dictionary<string, Color>
            {
                { "C001",      Color.FromRgb( 16,  16,  16) },
                { "C002",      Color.FromRgb( 50,  50,  50) },
                { "C003",      Color.FromRgb(255, 255, 255) },
                { "C004",      Color.FromRgba( 0,  0,  0, 153) },
                { "Text_001",  Color.FromRgb(255, 255, 255) },
                { "Text_002",  Color.FromRgb( 25,  25,  25) },
                { "Text_003",  Color.FromRgb(160, 160, 160) }
            };
        }
    }
}
