/*
 * A menu row cell defined wholly by its XAML; the constructor only loads that markup.
 */
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemCell : Velromex.Forms.ViewCellEx
    {
        public MenuItemCell()
        {
            InitializeComponent();
        }

    }
}
