/*
 * An attached IsBounceEnabled property, true by default, that can be set on any bindable object.
 * When it changes on a View, a routing effect proxy is added once. The value itself stays on the
 * element, and this class only makes sure the effect is attached.
 */
using System.Linq;
using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// スクロールビューのバウンスを制御する
    /// </summary>
    public static class ScrollBounce
    {
        public static bool GetIsBounceEnabled(BindableObject bindable)
        {
            return (bool)bindable.GetValue(IsBounceEnabledProperty);
        }

        public static void SetIsBounceEnabled(BindableObject bindable, bool value)
        {
            bindable.SetValue(IsBounceEnabledProperty, value);
        }

        /// <summary>
        /// The change callback does not run for the default true, so a view that never sets the
        /// property gets no effect.
        /// </summary>
        public static readonly BindableProperty IsBounceEnabledProperty =
            BindableProperty.CreateAttached(
                "IsBounceEnabled",
                typeof(bool),
                typeof(ScrollBounce),
                true,
                BindingMode.OneWay,
                propertyChanged: IsBounceEnabledChanged
            );

        private static void IsBounceEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Non-View bindables still store the value but get no effect.
            if (bindable is View view)
            {
                // Checking for an existing proxy means repeated toggling attaches only one effect.
                // The effect is never removed when the value changes.
                if (view.Effects.FirstOrDefault(e => e is ScrollBounceEffectProxy) == null)
                {
                    view.Effects.Add(new ScrollBounceEffectProxy());
                }
            }
        }

        private class ScrollBounceEffectProxy : RoutingEffect
        {
            /// <summary>
            /// This id must match the id a platform effect is exported under for the proxy to
            /// resolve.
            /// </summary>
            public ScrollBounceEffectProxy() : base("Velromex.Forms.ScrollBounceEffect")
            {
            }
        }
    }
}
