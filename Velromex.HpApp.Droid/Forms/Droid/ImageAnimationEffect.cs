/*
 * A Forms platform effect that shows an Android frame animation in an ImageView and starts or
 * stops it. It reads two attached properties, AnimationSourceProperty and RunAnimationProperty,
 * from AnimationEffect. Attaching the effect loads the source once. After that, property-change
 * notifications either reload the drawable or only toggle the running state of the drawable
 * already shown.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using System.ComponentModel;

[assembly: Xamarin.Forms.ResolutionGroupName("Velromex.Forms")]
[assembly: Xamarin.Forms.ExportEffect(typeof(Velromex.Forms.Droid.ImageAnimationEffect), "ImageAnimationEffect")]

namespace Velromex.Forms.Droid
{
    /// <summary>
    /// The assembly attributes register this effect under the resolution group plus effect name,
    /// which Forms code must use to find it.
    /// </summary>
    class ImageAnimationEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            UpdateAnimationSource();
        }

        protected override void OnDetached()
        {
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            // These string names must equal the property names of the two attached bindable
            // properties, or changes are never picked up.
            if(args.PropertyName == "AnimationSource")
            {
                UpdateAnimationSource();
            }
            else if(args.PropertyName == "RunAnimation")
            {
                UpdateRunAnimation();
            }
        }

        private void UpdateAnimationSource()
        {
            // Does nothing unless the native control is an ImageView.
            if (Control is ImageView imageView)
            {
                // When the source is not a string, or the drawable it names is not an
                // AnimationDrawable, the image is cleared instead of keeping a stale animation.
                if(Element.GetValue(AnimationEffect.AnimationSourceProperty) is string source)
                {
                    if (Xamarin.Forms.Platform.Android.ResourceManager.GetDrawable(imageView.Context, source) is AnimationDrawable animation)
                    {
                        imageView.SetImageDrawable(animation);
                        // A newly loaded animation starts only if RunAnimation is already true.
                        // Otherwise it sits on its first frame until UpdateRunAnimation starts it.
                        if ((bool)Element.GetValue(AnimationEffect.RunAnimationProperty))
                        {
                            animation.Start();
                        }
                    }
                    else
                    {
                        imageView.SetImageDrawable(null);
                    }
                }
                else
                {
                    imageView.SetImageDrawable(null);
                }
            }
        }

        private void UpdateRunAnimation()
        {
            if (Control is ImageView imageView)
            {
                // Acts only on the drawable currently set, so toggling RunAnimation before a valid
                // source is loaded has no effect.
                if (imageView.Drawable is AnimationDrawable animation)
                {
                    if ((bool)Element.GetValue(AnimationEffect.RunAnimationProperty))
                    {
                        animation.Start();
                    }
                    else
                    {
                        animation.Stop();
                    }
                }
            }
        }
    }

}
