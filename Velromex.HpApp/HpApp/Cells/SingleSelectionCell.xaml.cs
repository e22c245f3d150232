/*
 * Shows one line of text in a list cell. Setting Text, by binding or code, fires the change
 * callback, which writes the string into the label created by InitializeComponent.
 */
using Velromex.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleSelectionCell : ViewCellEx
    {
        #region Property

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(SingleSelectionCell),
            null,
            BindingMode.TwoWay, null,
            (b, o, n) => (b as SingleSelectionCell).TextChanged(n as string));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// A null value clears the label, since it is assigned as is.
        /// </summary>
        private void TextChanged(string newText)
        {
            textLabel.Text = newText;
        }

        #endregion

        public SingleSelectionCell()
        {
            InitializeComponent();
        }
    }
}
