/*
 * Code-behind for the app information page, whose constructor only loads the page's compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
	/// <summary>
	/// アプリ情報取得ページ
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutThisAppPage : AppBasePage
	{
		public AboutThisAppPage()
		{
			InitializeComponent();
		}
	}
}
