/*
 * A Button with a transparent starting background. It adds bindable BackgroundImage, AutoFit and
 * MinimumScaleFactor values, plus an IconAlignment enum. Nothing in this class reads these values;
 * they are stored for whatever code consumes the view.
 */
using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// 　ボタンに背景画像を表示する
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public ImageButton()
        {
            // Replaces the platform's default button color with transparent at construction. Later
            // assignments still override it.
            this.BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// 背景画像プロパティ
        /// </summary>
        public static readonly BindableProperty BackgroundImageProperty =
            BindableProperty.Create("BackgroundImage", typeof(string), typeof(ImageButton));

        /// <summary>
        /// Defaults to false, so no automatic resizing is asked for unless it is set.
        /// </summary>
        public static readonly BindableProperty AutoFitProperty =
            BindableProperty.Create("AutoFit", typeof(bool), typeof(ImageButton), false);

        /// <summary>
        /// Defaults to 0f. The setter stores any float without clamping it to the 0 to 1 range
        /// named in its comment.
        /// </summary>
        public static readonly BindableProperty MinimumScaleFactorProperty =
            BindableProperty.Create("MinimumScaleFactor", typeof(float), typeof(ImageButton), 0f);

        /// <summary>
        /// アイコンの配置
        /// </summary>
        public enum IconAlignment
        {
            Left,
            Top,
            Right,
            Bottom,
        }

        /// <summary>
        /// 背景画像
        /// </summary>
        public string BackgroundImage
        {
            // Kept as a plain string rather than an ImageSource, and null by default.
            get { return (string)this.GetValue(BackgroundImageProperty); }
            set { this.SetValue(BackgroundImageProperty, value); }
        }

        /// <summary>
        /// 自動的にリサイズするか
        /// </summary>
        public bool AutoFit
        {
            get { return (bool)this.GetValue(AutoFitProperty); }
            set { this.SetValue(AutoFitProperty, value); }
        }

        /// <summary>
        /// 最小の大きさ 0~1を設定
        /// </summary>
        public float MinimumScaleFactor
        {
            // Unboxed as float, so a bound value must already be a float.
            get { return (float)this.GetValue(MinimumScaleFactorProperty); }
            set { this.SetValue(MinimumScaleFactorProperty, value); }
        }
    }
}
