/*
 * Provides small helpers: byte arrays to hex or UTF-8 text, a null-or-empty test that can be
 * called on a null string, and raising an EventHandler on the Xamarin.Forms main thread.
 */
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Velromex
{
    public static class Extensions
    {
        /// <summary>
        /// "0A 1B 2C" のような16進文字列にする。
        /// </summary>
        public static string ToHexString(this byte[] data) =>
            data == null ? "" : string.Join(" ", data.Select(b => b.ToString("X2")));

        /// <summary>
        /// Null gives null here, while ToHexString gives an empty string for null or for an empty
        /// array.
        /// </summary>
        public static string ToUtf8String(this byte[] data) =>
            data == null ? null : Encoding.UTF8.GetString(data);

        /// <summary>
        /// As an extension method it can be called on a null reference, so s.IsNullOrEmpty() is
        /// true for null s.
        /// </summary>
        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        /// <summary>
        /// イベントハンドラをメインスレッドで呼び出す。メインスレッド上ならその場で呼ぶ。
        /// </summary>
        public static void InvokeOnMainThread(this EventHandler handler, object sender, EventArgs e)
        {
            if (handler == null)
            {
                return;
            }
            // Off the main thread the call is queued and returns before the handler runs; on the
            // main thread the handler runs before this method returns.
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(() => handler(sender, e));
            }
            else
            {
                handler(sender, e);
            }
        }
    }
}
