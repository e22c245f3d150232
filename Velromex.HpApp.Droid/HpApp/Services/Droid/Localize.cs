/*
 * The assembly attribute registers this class with the Xamarin.Forms DependencyService. It turns
 * Java's default locale into a CultureInfo, and it applies a given culture to the calling thread
 * only. A locale string such as "ja_JP" becomes "ja-JP"; if .NET does not know that name, only the
 * language code is used.
 */
using System.Globalization;
using System.Threading;
using Xamarin.Forms;

[assembly: Dependency(typeof(Velromex.HpApp.Services.Droid.Localize))]
namespace Velromex.HpApp.Services.Droid
{
    /// <summary>
    /// 端末の言語設定をカルチャに変換する
    /// </summary>
    class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java のロケール "en_US" を .NET の "en-US" に合わせる
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo(locale.Language);
            }
        }

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
