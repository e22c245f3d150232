/*
 * Contract for reading the device's culture and setting the one to use.
 */
using System.Globalization;

namespace Velromex.HpApp.Services
{
    /// <summary>
    /// プラットフォームの言語設定
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
