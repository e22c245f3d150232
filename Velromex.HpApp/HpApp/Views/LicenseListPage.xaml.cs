/*
 * Same pattern: the constructor builds the controls declared in this page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LicenseListPage : AppBasePage
	{
		public LicenseListPage()
		{
			InitializeComponent();
		}
	}
}
