/*
 * Dispose takes a field by reference and sets it to null before disposing the old object. Code
 * reached during that Dispose sees the field empty, and a second call does nothing.
 */
using System;

namespace Velromex
{
    public static class Utils
    {
        /// <summary>
        /// フィールドを破棄してnullにする。
        /// </summary>
        public static void Dispose<T>(ref T target) where T : class, IDisposable
        {
            var t = target;
            target = null;
            t?.Dispose();
        }
    }
}
