/*
 * Code-behind for a compiled XAML page on AppBasePage, whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HowToUseRootPage : AppBasePage
	{
		public HowToUseRootPage()
		{
			InitializeComponent();
		}
	}
}
