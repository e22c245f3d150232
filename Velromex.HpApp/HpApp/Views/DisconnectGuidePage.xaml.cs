/*
 * Code-behind for a XAML page built on AppBasePage, with compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisconnectGuidePage : AppBasePage
    {
        public DisconnectGuidePage()
        {
            // Creates the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
