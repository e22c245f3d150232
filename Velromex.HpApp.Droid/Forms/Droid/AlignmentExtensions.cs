/*
 * Maps Xamarin.Forms text alignment values to Android view text alignment and to horizontal or
 * vertical gravity flags, one extension method per target. Each mapping is a plain switch, and
 * values outside the three enum members take a fallback case.
 */
using Android.Views;
using Xamarin.Forms;
using TextAlignment = Android.Views.TextAlignment;

namespace Velromex.Forms.Droid
{
    static class AlignmentExtensions
    {
        /// <summary>
        /// Start and End map to ViewStart and ViewEnd, so they follow the view's layout direction.
        /// Any other value falls through to Start.
        /// </summary>
        internal static TextAlignment ToTextAlignment(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                default:
                case Xamarin.Forms.TextAlignment.Start:
                    return TextAlignment.ViewStart;
                case Xamarin.Forms.TextAlignment.Center:
                    return TextAlignment.Center;
                case Xamarin.Forms.TextAlignment.End:
                    return TextAlignment.ViewEnd;
            }
        }

        /// <summary>
        /// Horizontal gravity uses Start and End, which mirror in right-to-left layouts. An unknown
        /// value gives Start.
        /// </summary>
        internal static GravityFlags ToHorizontalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                default:
                case Xamarin.Forms.TextAlignment.Start:
                    return GravityFlags.Start;
                case Xamarin.Forms.TextAlignment.Center:
                    return GravityFlags.CenterHorizontal;
                case Xamarin.Forms.TextAlignment.End:
                    return GravityFlags.End;
            }
        }

        /// <summary>
        /// For vertical gravity, Start means Top and End means Bottom. The fallback is Center,
        /// unlike the two horizontal mappings.
        /// </summary>
        internal static GravityFlags ToVerticalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
        {
            switch (alignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    return GravityFlags.Top;
                default:
                case Xamarin.Forms.TextAlignment.Center:
                    return GravityFlags.CenterVertical;
                case Xamarin.Forms.TextAlignment.End:
                    return GravityFlags.Bottom;
            }
        }
    }

}
