/*
 * A Label that adds two bindable settings: AutoFit, false by default, and MinimumScaleFactor, 0 by
 * default. This class does no measuring or drawing with them; it only stores the values on the
 * label.
 */
using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// Label 拡張ビュー
    /// </summary>
    public class LabelEx : Label
    {
        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LabelEx()
        {
        }

        /// <summary>
        /// 自動的にリサイズするか
        /// </summary>
        public static readonly BindableProperty AutoFitProperty = BindableProperty.Create("AutoFit", typeof(bool), typeof(LabelEx), false);

        /// <summary>
        /// 最小の大きさ 0~1を設定
        /// </summary>
        public static readonly BindableProperty MinimumScaleFactorProperty = BindableProperty.Create("MinimumScaleFactor", typeof(float), typeof(LabelEx), 0f);

        /// <summary>
        /// 自動的にリサイズするか
        /// </summary>
        public bool AutoFit
        {
            // Reads and writes the value through AutoFitProperty, so XAML bindings and this
            // property share one value.
            get { return (bool)this.GetValue(AutoFitProperty); }
            set { this.SetValue(AutoFitProperty, value); }
        }

        /// <summary>
        /// 最小の大きさ 0~1を設定
        /// </summary>
        public float MinimumScaleFactor
        {
            // No range check is done; any float given is stored as is.
            get { return (float)this.GetValue(MinimumScaleFactorProperty); }
            set { this.SetValue(MinimumScaleFactorProperty, value); }
        }
    }
}
