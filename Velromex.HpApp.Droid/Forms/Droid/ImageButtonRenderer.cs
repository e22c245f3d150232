/*
 * A Button renderer for the custom ImageButton that adds a background drawable looked up by name
 * and text that can shrink to fit the button. Element creation, property changes and layout all
 * lead into UpdateFontSize, which applies the element's font and, when AutoFit is set and there is
 * text, calls AdjustTextSize to find the largest size that fits. The native button's own typeface
 * and size are captured once, the first time a non-default font is applied.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Widget;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Velromex.Forms.ImageButton), typeof(Velromex.Forms.Droid.ImageButtonRenderer))]

namespace Velromex.Forms.Droid
{
    public class ImageButtonRenderer : ButtonRenderer
    {
        private float _defaultFontSize;
        private Typeface _defaultTypeface;

        public ImageButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// l, t, r and b are pixels. FromPixels turns the size into device-independent units, the
        /// same units as Element.Width and Height, so both UpdateFontSize paths feed AdjustTextSize
        /// alike.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var button = Element as ImageButton;
            if (button.AutoFit)
                UpdateFontSize(Context.FromPixels(r - l), Context.FromPixels(b - t));
            base.OnLayout(changed, l, t, r, b);
        }

        protected override Android.Widget.Button CreateNativeControl()
        {
            Android.Widget.Button nativeButton = base.CreateNativeControl();
            // Turns off Android's default upper-casing of button text so the text shows as typed.
            nativeButton.SetAllCaps(false);
            return nativeButton;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                UpdateBackgroundImage();
                UpdateFontSize();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Background image and font changes are handled here without calling the base
            // renderer. Every other property goes to the base first.
            if(e.PropertyName == ImageButton.BackgroundImageProperty.PropertyName)
            {
                UpdateBackgroundImage();
            }
            else if (e.PropertyName == Xamarin.Forms.Button.FontProperty.PropertyName)
            {
                UpdateFontSize();
            }
            else
            {
                base.OnElementPropertyChanged(sender, e);

                // Text, image and visibility change how much room the text has, so with AutoFit
                // the size must be worked out again.
                if (e.PropertyName == Xamarin.Forms.Button.TextProperty.PropertyName ||
                    e.PropertyName == Xamarin.Forms.Button.ImageProperty.PropertyName ||
                    e.PropertyName == Xamarin.Forms.Button.IsVisibleProperty.PropertyName)
                {
                    UpdateFontSize();
                }
            }
        }

        private void UpdateBackgroundImage()
        {
            var imageName = (Element as ImageButton).BackgroundImage;

            var imageResourceId = 0;
            // An empty or null name leaves the id at 0, and SetBackgroundResource(0) removes the
            // background. With a name, the color background is first made transparent and then
            // replaced by the drawable resource.
            if (!string.IsNullOrEmpty(imageName))
            {
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                imageResourceId = ResourceManager.GetDrawableByName(imageName);
            }

            Control.SetBackgroundResource(imageResourceId);
        }

        private void UpdateFontSize()
        {
            UpdateFontSize(Element.Width, Element.Height);
        }

        private void UpdateFontSize(double elementWidth, double elementHeight)
        {
            // While the font is the default and no default has been captured, the native size is
            // left alone. Once a custom font has been applied, later default fonts still go
            // through the conversion below.
            if (Element.Font == Xamarin.Forms.Font.Default && _defaultFontSize == 0f) return;

            if (_defaultFontSize == 0f)
            {
                _defaultTypeface = Control.Typeface;
                _defaultFontSize = Control.TextSize;
            }

            var font = Element.Font;
            Typeface tf = font.ToTypeface();
            float newTextSize = font.ToScaledPixel();

            var button = Element as ImageButton;
            // Fitting runs only with AutoFit on and non-empty text. Otherwise the font's own
            // scaled size is used.
            if (button.AutoFit && !string.IsNullOrEmpty(Element.Text))
                newTextSize = AdjustTextSize(tf, newTextSize, elementWidth, elementHeight);

            Control.Typeface = tf;
            Control.SetTextSize(ComplexUnitType.Sp, newTextSize);
        }
        /// <summary>
        /// Returns a size in sp. If it does not fit, it steps down 2 sp at a time, then tries 1 sp
        /// higher. Example: 20 sp overflows and 18 and 16 overflow, but 14 fits. Then 15 is
        /// measured, and the result is 15 if it fits, else 14.
        /// </summary>
        private float AdjustTextSize(Typeface typeface, float newTextSize ,double elementWidth, double elementHeight)
        {

            float availableWidth = (float)elementWidth;
            float availableHeight = (float)elementHeight;

            // Only when both dimensions are unknown (0 or less) is the size returned unchanged.
            // One positive dimension is enough to measure.
            if (availableWidth <= 0f && availableHeight <= 0f)
                return newTextSize;

            var textPaint = new TextPaint(Control.Paint);
            DisplayMetrics metrics = Control.Context.Resources.DisplayMetrics;
            textPaint.SetTypeface(typeface);

            // Element sizes are in dip, so they are converted to pixels before the native padding,
            // which is in pixels, is subtracted.
            availableWidth = TypedValue.ApplyDimension(ComplexUnitType.Dip, availableWidth, metrics) - Control.PaddingLeft - Control.PaddingRight;
            availableHeight = TypedValue.ApplyDimension(ComplexUnitType.Dip, availableHeight, metrics) - Control.PaddingTop - Control.PaddingBottom;

            // Only the first non-null compound drawable (left, top, right, bottom) is considered.
            // It takes room along the axis of the content layout's image position.
            var imageDrawable = Control.GetCompoundDrawables().FirstOrDefault(d => d != null);

            if (imageDrawable != null)
            {
                switch (Element.ContentLayout.Position)
                {
                    case Xamarin.Forms.Button.ButtonContentLayout.ImagePosition.Left:
                    case Xamarin.Forms.Button.ButtonContentLayout.ImagePosition.Right:
                        availableWidth -= imageDrawable.IntrinsicWidth + Control.CompoundDrawablePadding;
                        break;
                    case Xamarin.Forms.Button.ButtonContentLayout.ImagePosition.Top:
                    case Xamarin.Forms.Button.ButtonContentLayout.ImagePosition.Bottom:
                        availableHeight -= imageDrawable.IntrinsicHeight + Control.CompoundDrawablePadding;
                        break;
                }
            }

            // StaticLayout wraps the text to the available width, and its height is compared with
            // the available height. Only height decides whether the text fits.
            textPaint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, newTextSize, metrics);
            var myStaticLayout = new StaticLayout(Element.Text, textPaint, (int)availableWidth, Android.Text.Layout.Alignment.AlignNormal,
                                                  Control.LineSpacingMultiplier, Control.LineSpacingExtra, Control.IncludeFontPadding);
            if (myStaticLayout.Height > availableHeight)
            {
                // A starting size below 3 sp gives a first try at or below 1 sp, which ends the
                // loop at once.
                float decrementedSize = newTextSize - 2.0f;

                // Stops at 1 sp, even when the text does not fit at that size.
                while (true)
                {
                    textPaint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, decrementedSize, metrics);
                    myStaticLayout = new StaticLayout(Element.Text, textPaint, (int)availableWidth, Android.Text.Layout.Alignment.AlignNormal,
                                                      Control.LineSpacingMultiplier, Control.LineSpacingExtra, Control.IncludeFontPadding);
                    if (myStaticLayout.Height <= availableHeight || decrementedSize <= 1.0f)
                        break;
                    decrementedSize = System.Math.Max(decrementedSize - 2.0f, 1.0f);
                }

                textPaint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, decrementedSize + 1.0f, metrics);
                myStaticLayout = new StaticLayout(Element.Text, textPaint, (int)availableWidth, Android.Text.Layout.Alignment.AlignNormal,
                                                  Control.LineSpacingMultiplier, Control.LineSpacingExtra, Control.IncludeFontPadding);

                if (myStaticLayout.Height <= availableHeight)
                    decrementedSize = decrementedSize + 1.0f;

                newTextSize = decrementedSize;
            }

            return newTextSize;
        }
    }
}
