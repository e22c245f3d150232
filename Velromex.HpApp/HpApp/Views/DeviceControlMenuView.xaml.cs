/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML and compiled at
 * build time.
 */
using Xamarin.Forms;

using Velromex.HpApp.Cells;
using Velromex.HpApp.ViewModels;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceControlMenuView : ContentView
    {
        public DeviceControlMenuView()
        {
            // Builds the XAML-defined controls; they exist only after this call.
            InitializeComponent();
        }
    }
}
