/*
 * List cell that shows a title and a text line; each is a bindable property whose change callback
 * copies the new string into the matching label named in the XAML, so a binding updates the labels
 * without any other code.
 */
using Velromex.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TitleAndTextCell : ViewCellEx
	{
		/// <summary>
		/// Defaults to two-way binding; a new value reaches titleLabel through TitleChanged.
		/// </summary>
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(
			"Title",
			typeof(string),
			typeof(TitleAndTextCell),
			default(string),
			BindingMode.TwoWay,
			propertyChanged: (b, o, n) => (b as TitleAndTextCell).TitleChanged(n as string)
		);

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			"Text",
			typeof(string),
			typeof(TitleAndTextCell),
			default(string),
			BindingMode.TwoWay,
			propertyChanged: (b, o, n) => (b as TitleAndTextCell).TextChanged(n as string)
		);

		public string Title
		{
			set => SetValue(TitleProperty, value);
			get => (string)GetValue(TitleProperty);
		}

		public string Text
		{
			set => SetValue(TextProperty, value);
			get => (string)GetValue(TextProperty);
		}

		public TitleAndTextCell()
		{
			// Must run before any property change, since both callbacks write to the labels it
			// creates.
			InitializeComponent();
		}

		void TitleChanged(string newText) =>
			titleLabel.Text = newText;

		void TextChanged(string newText) =>
			textLabel.Text = newText;
	}
}
