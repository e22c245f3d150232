/*
 * Attaches an animated-image platform effect to Xamarin.Forms Image elements through two attached
 * bindable properties. Setting AnimationSource to a non-null string adds one routing effect whose
 * id is "Velromex.Forms.ImageAnimationEffect", and setting it back to null removes that effect.
 * RunAnimation has no change callback here and is only stored on the element.
 */
using System.Linq;
using Xamarin.Forms;

namespace Velromex.Forms
{
    ///
    /// Image animation effect class
    ///
    public static class AnimationEffect
    {
        /// 
        /// アニメーション用画像プロパティ
        /// 
        public static readonly BindableProperty AnimationSourceProperty =
            BindableProperty.CreateAttached("AnimationSource", typeof(string), typeof(AnimationEffect), default(string), BindingMode.OneWay, propertyChanged: AnimationSourceChanged);

        public static string GetAnimationSource(BindableObject bindable)
        {
            return bindable.GetValue(AnimationSourceProperty) as string;
        }

        public static void SetAnimationSource(BindableObject bindable, string value)
        {
            bindable.SetValue(AnimationSourceProperty, value);
        }

        /// 
        /// アニメーション実行プロパティ
        /// 
        public static readonly BindableProperty RunAnimationProperty =
            BindableProperty.CreateAttached("RunAnimation", typeof(bool), typeof(AnimationEffect), default(bool), BindingMode.OneWay);

        public static bool GetRunAnimation(BindableObject bindable)
        {
            return (bool)bindable.GetValue(RunAnimationProperty);
        }

        public static void SetRunAnimation(BindableObject bindable, bool value)
        {
            bindable.SetValue(RunAnimationProperty, value);
        }

        /// 
        /// Bindable property change action
        /// 
        static void AnimationSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only Image elements get the effect. On any other bindable the value is stored but
            // nothing else happens.
            var image = bindable as Xamarin.Forms.Image;
            if (image != null)
            {
                // Looking for an existing instance first keeps the effect from being added twice
                // when the source changes from one non-null string to another.
                var animationEffect = image.Effects.FirstOrDefault(e => e is ImageAnimationEffect);

                if (newValue != null)
                {
                    if (animationEffect == null)
                    {
                        image.Effects.Add(new ImageAnimationEffect());
                    }
                }
                else
                {
                    if (animationEffect != null)
                    {
                        image.Effects.Remove(animationEffect);
                    }
                }
            }
        }

        /// <summary>
        /// Private routing effect that Xamarin.Forms resolves by its id string to a platform effect
        /// registered under that name.
        /// </summary>
        class ImageAnimationEffect : RoutingEffect
        {
            public ImageAnimationEffect() : base("Velromex.Forms.ImageAnimationEffect")
            {
            }
        }
    }
}
