/*
 * Code-behind whose constructor loads the page's XAML layout, which is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectStartPairingPage : AppBasePage
    {
        public ConnectStartPairingPage()
        {
            InitializeComponent();
        }
    }
}
