/*
 * Code-behind for a XAML page that is compiled at build time; the constructor only loads the
 * content defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Navigation;
using Velromex.HpApp.ViewModels;

namespace Velromex.HpApp.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class StartupPage : ContentPage
	{
        public StartupPage ()
		{
			InitializeComponent ();
		}
    }
}
