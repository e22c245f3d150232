/*
 * Code-behind that builds its build-time-compiled XAML view when the page is constructed.
 */
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectStatusPage : AppBasePage
    {
        public ConnectStatusPage()
        {
            InitializeComponent();
        }
    }
}
