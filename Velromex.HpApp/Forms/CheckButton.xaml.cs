/*
 * A check button built from a XAML image and label, whose state is a three-valued CheckState shown
 * through visual states named after each value. Bindable text, font, color and image properties
 * copy each new value into the inner label or image through their property-changed callbacks. The
 * constructor copies the starting values once, because those callbacks do not run for defaults. A
 * tap raises Clicked and then runs Command if it can execute. IsChecked is a two-valued view over
 * CheckState.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckButton : ContentView
    {
        /// <summary>
        /// ボタンタップ時
        /// </summary>
        public event EventHandler Clicked;

        public CheckButton()
        {
            // This must come first: it creates checkImage and textLabel, and the assignments below
            // would hit null fields without it.
            this.InitializeComponent();

            // Property-changed callbacks do not fire for default values, so the children are
            // seeded here: no image, no font family, size 18.0, no text, white text.
            this.checkImage.Source = this.CheckImage;
            this.textLabel.FontFamily = this.FontFamily;
            this.textLabel.FontSize = this.FontSize;
            this.textLabel.Text = this.Text;
            this.textLabel.TextColor = this.TextColor;
            // NoWrap keeps the text on one line; long text is not wrapped onto more lines.
            this.textLabel.LineBreakMode = LineBreakMode.NoWrap;

            // CheckState defaults to Intermediate without running its callback, so the matching
            // visual state is entered here by hand.
            VisualStateManager.GoToState(this, "Intermediate");
        }

        /// <summary>
        /// チェック状態かどうか
        /// </summary>
        public bool IsChecked
        {
            // Intermediate reads as false here, so false does not mean Unchecked. The setter only
            // ever produces Checked or Unchecked.
            get { return this.CheckState == CheckState.Checked; }
            set { this.CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }

        /// <summary>
        /// チェック状態
        /// </summary>
        public CheckState CheckState
        {
            // Backed by CheckStateProperty, whose default mode is TwoWay, so a bound source
            // receives changes made on the control.
            get { return (CheckState)this.GetValue(CheckStateProperty); }
            set {  this.SetValue(CheckStateProperty, value); }
        }

        /// <summary>
        /// チェック状態プロパティ
        /// </summary>
        public static readonly BindableProperty CheckStateProperty = BindableProperty.Create(
            "CheckState",
            typeof(CheckState),
            typeof(CheckButton),
            CheckState.Intermediate,
            BindingMode.TwoWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).CheckStateChanged((CheckState)n);
            });

        /// <summary>
        /// チェック状態変更時
        /// </summary>
        /// <param name="newState">チェック後の状態</param>
        private void CheckStateChanged(CheckState newState)
        {
            // Each enum value maps to the visual state with the same name. Any other value leaves
            // the current visual state unchanged.
            switch (newState)
            {
                case CheckState.Intermediate:
                    VisualStateManager.GoToState(this, "Intermediate");
                    break;

                case CheckState.Checked:
                    VisualStateManager.GoToState(this, "Checked");
                    break;

                case CheckState.Unchecked:
                    VisualStateManager.GoToState(this, "Unchecked");
                    break;
            }
        }

        /// <summary>
        /// フォントファミリー
        /// </summary>
        public string FontFamily
        {
            // A null family is passed straight to the label, which then uses its own default font.
            get { return (string)this.GetValue(FontFamilyProperty); }
            set { this.SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// FontFamilyプロパティ
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create(
            "FontFamily",
            typeof(string),
            typeof(CheckButton),
            null,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).textLabel.FontFamily = n as string;
            });

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public double FontSize
        {
            // The callback unboxes the new value as double and writes it to the label. The
            // starting 18.0 comes from the constructor.
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// FontSizeプロパティ
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            "FontSize",
            typeof(double),
            typeof(CheckButton),
            18.0,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).textLabel.FontSize = (double)n;
            });

        /// <summary>
        /// テキスト
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Textプロパティ
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(CheckButton),
            null,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).textLabel.Text = n as string;
            });

        /// <summary>
        /// テキスト色
        /// </summary>
        public Color TextColor
        {
            // The default is white. The constructor copies it to the label, because no change
            // callback runs for it.
            get { return (Color)this.GetValue(TextColorProperty); }
            set { this.SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// TextColorプロパティ
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            "TextColor",
            typeof(Color),
            typeof(CheckButton),
            Color.White,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).textLabel.TextColor = (Color)n;
            });

        /// <summary>
        /// チェック画像
        /// </summary>
        public ImageSource CheckImage
        {
            // With the default null, checkImage has no source until a value is set.
            get { return (ImageSource)this.GetValue(CheckImageProperty); }
            set { this.SetValue(CheckImageProperty, value); }
        }

        /// <summary>
        /// CheckImageプロパティ
        /// </summary>
        public static readonly BindableProperty CheckImageProperty = BindableProperty.Create(
            "CheckImage",
            typeof(ImageSource),
            typeof(CheckButton),
            null,
            BindingMode.OneWay,
            null,
            (b, o, n) =>
            {
                (b as CheckButton).checkImage.Source = n as ImageSource;
            });

        /// <summary>
        /// ボタンイベント
        /// </summary>
        public Command Command
        {
            // Typed as Command rather than ICommand, so a binding must supply a Command instance.
            get { return (Command)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// ボタンイベント
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(Command),
            typeof(CheckButton),
            null);

        /// <summary>
        /// ボタンイベントにわたすパラメーター
        /// </summary>
        public object CommandParameter
        {
            // Passed both to CanExecute and to Execute. Null is allowed.
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// ボタンイベントにわたすパラメーター
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            "CommandParameter",
            typeof(object),
            typeof(CheckButton),
            null);

        /// <summary>
        /// ボタン押下
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">引数</param>
        private void Button_Clicked(object sender, EventArgs e)
        {
            // Clicked is raised before the command check, whether or not the command can run. The
            // sender is this view, not the inner button.
            this.Clicked?.Invoke(this, EventArgs.Empty);

            // With a null Command, the null-conditional gives null, and comparing with true turns
            // that into false. A tap changes no check state; state changes only through
            // CheckState, IsChecked or a binding.
            if (this.Command?.CanExecute(this.CommandParameter) == true)
            {
                this.Command?.Execute(this.CommandParameter);
            }
        }
    }
}
