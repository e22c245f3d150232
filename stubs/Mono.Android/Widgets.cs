// Stand-in for the Android view and drawing types that the renderer and effect compile against.
// Nothing draws here: there is no screen, and no renderer is created.
using System;

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1f;

        public float ScaledDensity { get; set; } = 1f;
    }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : unit == ComplexUnitType.Sp ? value * metrics.ScaledDensity : value;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public static Color Transparent => new Color();
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }

    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; }

        public Typeface Typeface { get; private set; }

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int IntrinsicWidth { get; set; }

        public int IntrinsicHeight { get; set; }
    }

    public class AnimationDrawable : Drawable
    {
        public bool IsRunning { get; private set; }

        public void Start() => IsRunning = true;

        public void Stop() => IsRunning = false;
    }
}

namespace Android.Text
{
    using Android.Graphics;

    public class TextPaint : Paint
    {
        public TextPaint(Paint paint)
        {
            TextSize = paint.TextSize;
            SetTypeface(paint.Typeface);
        }
    }

    public class Layout : Java.Lang.Object
    {
        public enum Alignment
        {
            AlignNormal,
            AlignOpposite,
            AlignCenter,
        }

        public int Height { get; protected set; }
    }

    /// <summary>
    /// Lines of text laid out at a width: a plain estimate from the text size.
    /// </summary>
    public class StaticLayout : Layout
    {
        public StaticLayout(string source, TextPaint paint, int width, Alignment align, float spacingMult, float spacingAdd, bool includePad)
        {
            var perLine = Math.Max(1, (int)(width / Math.Max(1f, paint.TextSize * 0.6f)));
            var lines = (source.Length + perLine - 1) / perLine;
            Height = (int)Math.Ceiling(Math.Max(1, lines) * paint.TextSize * spacingMult + spacingAdd);
        }
    }
}

namespace Android.Views
{
    public enum TextAlignment
    {
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6,
    }

    [Flags]
    public enum GravityFlags
    {
        Top = 0x30,
        Bottom = 0x50,
        CenterVertical = 0x10,
        CenterHorizontal = 0x01,
        Start = 0x800003,
        End = 0x800005,
    }

    public class View : Java.Lang.Object
    {
        public Android.Content.Context Context { get; set; }

        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingBottom { get; set; }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
        }

        public void SetBackgroundResource(int resid)
        {
        }
    }

    public class ViewGroup : View
    {
    }
}

namespace Android.Widget
{
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Util;

    public class TextView : Android.Views.View
    {
        public Typeface Typeface { get; set; }
        public float TextSize { get; private set; }
        public Paint Paint { get; } = new Paint();
        public int CompoundDrawablePadding { get; set; }
        public float LineSpacingMultiplier { get; set; } = 1f;
        public float LineSpacingExtra { get; set; }
        public bool IncludeFontPadding { get; set; } = true;

        /// <summary>
        /// The unit is ignored and the size is stored as given, unlike Android, which converts the
        /// size to pixels and gives pixels back from TextSize; so SetTextSize(ComplexUnitType.Sp,
        /// 14) leaves TextSize at 14 here whatever the density.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;

        public void SetAllCaps(bool allCaps)
        {
        }

        /// <summary>
        /// Always four empty slots in this stub, while Android returns the left, top, right and
        /// bottom drawables set on the view.
        /// </summary>
        public Drawable[] GetCompoundDrawables() => new Drawable[4];
    }

    public class Button : TextView
    {
    }

    public class ImageView : Android.Views.View
    {
        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    }
}
