/*
 * Supplies app brand, version text and platform name to shared code through the Forms dependency
 * service. The brand is a static value that platform code sets through SetBrand and that all
 * instances share.
 */
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Velromex.HpApp.Models.Droid.AppInfo))]
namespace Velromex.HpApp.Models.Droid
{
    class AppInfo : IAppInfo
    {
        private static AppBrand _brand;

        internal static void SetBrand(AppBrand brand)
        {
            _brand = brand;
        }

        public AppBrand Brand => _brand;

        public string Version
        {
            get
            {
                var context = Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext;
                var brand = context.Resources.GetString(Resource.String.brand);
                var version = context.Resources.GetString(Resource.String.version);
                // Joins the brand and version string resources with one space.
                return $"{brand} {version}";
            }
        }

        public string DeviceType => "Android";
    }
}
