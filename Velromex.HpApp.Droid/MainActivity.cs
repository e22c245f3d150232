/*
 * This is the launcher activity. It sets up the CurrentActivity and Forms plugins, chooses the
 * brand, and loads App with an AndroidInitializer. AndroidInitializer registers the Android
 * IAppInfo and IAppService as singletons in Prism's container. Permission results go to the
 * Permissions plugin before the base class sees them, and the back key goes to the popup plugin
 * first.
 */
using Android.App;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Prism;
using Prism.Ioc;
using Velromex.HpApp.Models;
using Velromex.HpApp.Models.Droid;

namespace Velromex.HpApp.Droid
{
    /// <summary>
    /// アプリの起動Activity
    /// </summary>
    [Activity(Label = "Velromex", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The brand is set before App is constructed on the next line.
            AppInfo.SetBrand(AppBrand.Pioneer);
            LoadApplication(new App(new AndroidInitializer()));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            // 表示中のポップアップがあれば先に閉じる
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }
    }

    /// <summary>
    /// Android固有のサービスをコンテナに登録する
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Singleton registration means every resolve returns the same instance.
            containerRegistry.RegisterSingleton<IAppInfo, AppInfo>();
            containerRegistry.RegisterSingleton<IAppService, AppService>();
        }
    }
}
