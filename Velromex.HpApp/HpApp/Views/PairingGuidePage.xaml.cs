/*
 * Xamarin.Forms page code-behind that only loads its XAML-declared layout when it is constructed.
 */
using Prism;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Prism.Behaviors;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    public partial class PairingGuidePage : AppBasePage
    {
        public PairingGuidePage()
        {
            // Builds the controls declared in XAML, which stay unset until this runs.
            InitializeComponent();
        }
    }
}
