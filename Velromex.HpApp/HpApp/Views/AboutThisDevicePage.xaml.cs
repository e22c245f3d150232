/*
 * Code-behind for a build-time-compiled XAML page whose only work is loading its markup.
 */
using Velromex.Forms;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutThisDevicePage : AppBasePage
    {
        public AboutThisDevicePage()
        {
            // Builds the XAML-declared elements; anything touching named elements must come after
            // this call.
            InitializeComponent();
        }
    }
}
