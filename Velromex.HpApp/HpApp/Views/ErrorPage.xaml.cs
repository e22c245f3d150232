/*
 * Shows an error screen whose layout comes from its XAML markup.
 */
using Xamarin.Forms;

namespace Velromex.HpApp.Views
{
    public partial class ErrorPage : AppBasePage
    {
        public ErrorPage()
        {
            InitializeComponent();
        }
    }
}
