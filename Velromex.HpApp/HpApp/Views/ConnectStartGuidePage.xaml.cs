using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectStartGuidePage : AppBasePage
    {
        /// <summary>
        /// The commands come from the view model that Prism's ViewModelLocator wires to this page.
        /// </summary>
        public ConnectStartGuidePage()
        {
            InitializeComponent();
        }
    }
}
