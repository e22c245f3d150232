/*
 * Code-behind for a page that only loads its XAML-defined content, adding no logic.
 */
namespace Velromex.HpApp.Views
{
    public partial class NoPermissionPage : AppBasePage
    {
        public NoPermissionPage()
        {
            InitializeComponent();
        }
    }
}
