/*
 * Displays one license text received through navigation parameters, with a close command that goes
 * back using modal navigation.
 */
using Prism.Navigation;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using Prism.Commands;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// オープンソースライセンスビュー画面。
    /// </summary>
    public class LicenseViewPageViewModel : ViewModelBase
    {
        private string _license;

        /// <summary>
        /// ライセンス情報。
        /// </summary>
        public string License
        {
            get { return _license; }
            // The setter is private, so only the navigation parameters supply the text;
            // SetProperty notifies the view when the text changes.
            private set { SetProperty(ref _license, value); }
        }

        /// <summary>
        /// 閉じるコマンド。
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="navigationService">ナビゲーションサービス。</param>
        public LicenseViewPageViewModel(
            INavigationService navigationService
        )
        : base(navigationService)
        {
            CloseCommand = new Command(async () => { await NavigationService.GoBackAsync(useModalNavigation: true); });
        }

        /// <summary>
        /// 画面を開く処理。
        /// </summary>
        /// <param name="parameters">遷移パラメータ。</param>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            // Both values are read in OnNavigatingTo, before the page appears, so bindings get
            // them on first display; a non-string value leaves the property null.
            Title = parameters["Title"] as string;
            License = parameters["License"] as string;

            base.OnNavigatingTo(parameters);
        }
    }
}
