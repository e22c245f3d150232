/*
 * Navigation page with a black navigation bar and bar text in AppColors.Text_001. Both
 * constructors apply these colors through init.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velromex.HpApp.Resx;

namespace Velromex.Forms
{
    public class AppNavigationPage : NavigationPage
    {
        
        /// <summary>
        /// cons
        /// </summary>
        public AppNavigationPage()
        {
            this.init();
        }

        /// <summary>
        /// cons
        /// </summary>
        /// <param name="root"></param>
        public AppNavigationPage(Page root) : base(root)
        {
            this.init();
        }

        /// <summary>
        /// Shared by both constructors so the bar colors are the same however the page is created.
        /// </summary>
        private void init()
        {
            this.BarBackgroundColor = Color.Black;
            this.BarTextColor = AppColors.Text_001;
        }
    }
}
