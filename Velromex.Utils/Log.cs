/*
 * Each level adds a one-letter code and writes one line through Trace.WriteLine, so output goes to
 * whatever trace listeners are registered. A warning looks like "14:03:07.125 W/Velromex: text",
 * in local time.
 */
using System;
using System.Diagnostics;

namespace Velromex
{
    /// <summary>
    /// アプリのログ出力。トレース（Android では logcat 相当）に書き出す。
    /// </summary>
    public static class Log
    {
        public static void Info(string message) => Write("I", message);

        public static void Warn(string message) => Write("W", message);

        public static void Error(string message) => Write("E", message);

        public static void Exception(Exception ex) => Write("E", ex?.ToString());

        /// <summary>
        /// With a null ex the line holds only the tag and a colon.
        /// </summary>
        public static void Exception(Exception ex, string tag) => Write("E", $"{tag}: {ex}");

        static void Write(string level, string message) =>
            Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level}/Velromex: {message}");
    }
}
