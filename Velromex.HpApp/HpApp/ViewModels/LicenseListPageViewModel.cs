/*
 * Lists the bundled open-source licenses. On selection, it looks up that license's text in
 * LicenseResource and pushes the license view page with the title and the text. The close command
 * leaves with modal navigation.
 */
using Prism.Navigation;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using Prism.Commands;
using Prism.Services;

namespace Velromex.HpApp.ViewModels
{
    using Velromex.HpApp.ResX;

    /// <summary>
    /// オープンソースライセンスのアイテム。
    /// </summary>
    public class LicenseItem
    {
        /// <summary>
        /// ライセンス名。
        /// </summary>
        public string Title { get; set; }
    }

    /// <summary>
    /// オープンソースライセンス一覧画面の画面データ。
    /// </summary>
    public class LicenseListPageViewModel : ViewModelBase
    {
        /// <summary>
        /// ライセンスの一覧。
        /// </summary>
        public LicenseItem[] Licenses { get; }
        /// <summary>
        /// 閉じるコマンド。
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// メニューコマンド。
        /// </summary>
        public ICommand MenuItemCommand { get; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="navigationService">ナビゲーションサービス。</param>
        public LicenseListPageViewModel(
            INavigationService navigationService
        )
        : base(navigationService)
        {
            // Each title also serves as a resource key once dots become underscores, so each needs
            // a matching LicenseResource entry; for example, "Rg.Plugins.Popup" becomes
            // "Rg_Plugins_Popup", and the other titles are used unchanged.
            Licenses = new LicenseItem[] {
                new LicenseItem() { Title = "CurrentActivityPlugin" },
                new LicenseItem() { Title = "DryIoc" },
                new LicenseItem() { Title = "PermissionsPlugin" },
                new LicenseItem() { Title = "Prism" },
                new LicenseItem() { Title = "Rg.Plugins.Popup" },
            };

            CloseCommand = new Command(async () => { await NavigationService.GoBackAsync(useModalNavigation: true); });

            MenuItemCommand = new Command<string>(async (title) =>
            {
                // The title must not be null, or Replace throws NullReferenceException.
                var key = title.Replace('.', '_');
                // GetObject uses the current UI culture, not LicenseResource.Culture. A missing
                // key gives null, and the view page then shows no text.
                var license = LicenseResource.ResourceManager.GetObject(key) as string;
                var param = new NavigationParameters();
                param.Add("Title", title);
                param.Add("License", license);
                // This push is not marked modal, while both this page's close command and the view
                // page's close command go back with useModalNavigation: true.
                await NavigationService.NavigateAsync("LicenseViewPage", param);
            });
        }
    }
}
