/*
 * Displays one line of header text in a list cell. Setting Text, by binding or code, runs the
 * change callback, which copies the new string into the label built from the cell's XAML.
 */
using Velromex.Forms;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderCell : ViewCellEx
    {
        #region Property

        /// <summary>
        /// The default mode is TwoWay, so a binding can also write the value back. The null default
        /// leaves the label untouched until a different value arrives.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(HeaderCell),
            null,
            BindingMode.TwoWay, null,
            (b, o, n) => (b as HeaderCell).TextChanged(n as string));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private void TextChanged(string newText)
        {
            textLabel.Text = newText;
        }

        #endregion

        public HeaderCell()
        {
            InitializeComponent();
        }
    }
}
