/*
 * Code-behind for a page whose content comes entirely from its XAML markup.
 */
namespace Velromex.HpApp.Views
{
    public partial class LicenseViewPage : AppBasePage
    {
        public LicenseViewPage()
        {
            InitializeComponent();
        }
    }
}
