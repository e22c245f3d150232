/*
 * Resolves the key in Text through Localize.LocalizeManager and Localize.Culture. A null key gives
 * an empty string; a missing manager or unknown key gives the key itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex
{
    /// <summary>
    /// XAML の <c>{onk:Translate key}</c>。キーの文言を Localize のリソースから返す。
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }
            // A null Localize.Culture makes ResourceManager use the current UI culture.
            return Localize.LocalizeManager?.GetString(Text, Localize.Culture) ?? Text;
        }
    }
}
