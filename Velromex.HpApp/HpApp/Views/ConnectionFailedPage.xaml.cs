/*
 * Partial class whose constructor only builds the components declared in its XAML.
 */
namespace Velromex.HpApp.Views
{
    public partial class ConnectionFailedPage : AppBasePage
    {
        public ConnectionFailedPage()
        {
            InitializeComponent();
        }
    }
}
