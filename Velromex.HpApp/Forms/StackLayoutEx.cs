/*
 * A StackLayout whose size request can be capped by MaximumWidth and MaximumHeight, where 0 means
 * no cap. Changing either cap invalidates the layout, so OnMeasure trims the base request on the
 * next pass. MaximumWidthProperty is exposed through a static getter over a private field, while
 * MaximumHeightProperty is a public field.
 */
using System;
using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// StackLayout 拡張ビュー
    /// </summary>
    public class StackLayoutEx : StackLayout
    {
        /// <summary>
        /// 最大幅を表すプロパティ
        /// </summary>
        public double MaximumWidth
        {
            get { return (double)this.GetValue(MaximumWidthProperty); }
            set
            {
                // The check runs only through this setter. SetValue on MaximumWidthProperty or a
                // binding skips it.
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
        private static readonly BindableProperty maximumWidthProperty =
            BindableProperty.Create(
                "MaximumWidth",
                typeof(double),
                typeof(StackLayoutEx),
                default(double),
                BindingMode.OneWay,
                propertyChanged: (b, o, n) => { (b as StackLayoutEx)?.InvalidateLayout(); });

        /// <summary>
        /// 最大幅プロパティ
        /// </summary>
        public static BindableProperty MaximumWidthProperty
        {
            // Returns the same instance each time, so GetValue and SetValue calls and bindings
            // made through it all share one value.
            get { return maximumWidthProperty; }
        }

        /// <summary>
        /// 最大高を表すプロパティ
        /// </summary>
        public double MaximumHeight
        {
            get { return (double)this.GetValue(MaximumHeightProperty); }
            set
            {
                // A negative height throws here, but 0 is allowed and means no height cap.
                if (value < 0.0)
                {
                    throw new ArgumentException();
                }
                this.SetValue(MaximumHeightProperty, value);
            }
        }

        /// <summary>
        /// 最大高プロパティ
        /// </summary>
        public static readonly BindableProperty MaximumHeightProperty =
            BindableProperty.Create(
                    "MaximumHeight",
                    typeof(double),
                    typeof(StackLayoutEx),
                    default(double),
                    BindingMode.OneWay,
                    propertyChanged: (b, o, n) => { (b as StackLayoutEx)?.InvalidateLayout(); });

        /// <summary>
        /// レイアウト実施　最大高・最大幅に沿うよう変更可
        /// </summary>
        /// <param name="widthConstraint"></param>
        /// <param name="heightConstraint"></param>
        /// <returns></returns>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Children are measured by the base StackLayout first; only the total requested size
            // is trimmed afterwards, and Minimum is left as it is.
            SizeRequest result = base.OnMeasure(widthConstraint, heightConstraint);
            Size size = result.Request;
            // Example: a base request of 200×500 with MaximumHeight 320 and MaximumWidth 0 becomes
            // 200×320. A request smaller than a cap is not enlarged.
            if (MaximumWidth > 0.0 && size.Width > MaximumWidth)
            {
                size.Width = MaximumWidth;
            }
            if (MaximumHeight > 0.0 && size.Height > MaximumHeight)
            {
                size.Height = MaximumHeight;
            }
            // Size is a struct, so the changed copy must be written back into result.
            result.Request = size;
            return result;
        }
    }
}
