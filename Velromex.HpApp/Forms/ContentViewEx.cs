/*
 * A ContentView whose size request can be capped by MaximumWidth and MaximumHeight, where the
 * default 0 means no cap. Changing either cap invalidates the layout, so the next OnMeasure
 * applies it. Only the requested size is reduced, never enlarged.
 */
using System;
using Xamarin.Forms;

namespace Velromex.Forms
{
    public class ContentViewEx : ContentView
    {
        /// <summary>
        /// 最大幅を表すプロパティ
        /// </summary>
        public double MaximumWidth
        {
            get { return (double)this.GetValue(MaximumWidthProperty); }
            set
            {
                // Negative caps are rejected only here. A binding or a direct SetValue on
                // MaximumWidthProperty does not pass through this check.
                if (value < 0.0)
                {
                    throw new ArgumentException();
                }
                this.SetValue(MaximumWidthProperty, value);
            }
        }

        /// <summary>
        /// 最大幅プロパティ
        /// </summary>
        public static readonly BindableProperty MaximumWidthProperty =
            BindableProperty.Create(
                "MaximumWidth",
                typeof(double),
                typeof(ContentViewEx),
                default(double),
                BindingMode.OneWay,
                propertyChanged: (b, o, n) => { (b as ContentViewEx)?.InvalidateLayout(); });

        /// <summary>
        /// 最大高を表すプロパティ
        /// </summary>
        public double MaximumHeight
        {
            get { return (double)this.GetValue(MaximumHeightProperty); }
            set
            {
                if (value < 0.0)
                {
                    throw new ArgumentException();
                }
                this.SetValue(MaximumHeightProperty, value);
            }
        }

        /// <summary>
        /// Works the same way as MaximumWidthProperty: default 0 means uncapped, and a change
        /// invalidates the layout.
        /// </summary>
        public static readonly BindableProperty MaximumHeightProperty =
            BindableProperty.Create(
                    "MaximumHeight",
                    typeof(double),
                    typeof(ContentViewEx),
                    default(double),
                    BindingMode.OneWay,
                    propertyChanged: (b, o, n) => { (b as ContentViewEx)?.InvalidateLayout(); });

        /// <summary>
        /// The base measure runs first, and then only Request is clipped; Minimum is passed on as
        /// the base returned it.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            SizeRequest result = base.OnMeasure(widthConstraint, heightConstraint);
            Size size = result.Request;
            // Example: the base requests 400×120 with MaximumWidth 300 and MaximumHeight 0, so the
            // result is 300×120. A request of 250 wide stays at 250.
            if (MaximumWidth > 0.0 && size.Width > MaximumWidth)
            {
                size.Width = MaximumWidth;
            }
            if (MaximumHeight > 0.0 && size.Height > MaximumHeight)
            {
                size.Height = MaximumHeight;
            }
            // Size and SizeRequest are structs, so the edited copy has to be stored back before
            // returning.
            result.Request = size;
            return result;
        }
    }
}
