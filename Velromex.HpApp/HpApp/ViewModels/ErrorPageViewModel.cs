/*
 * Shows an error message that is passed in through navigation, and lets an AutoNavigator react to
 * later status changes.
 */
using Prism.Navigation;

namespace Velromex.HpApp.ViewModels
{
    using Velromex.HpApp.Models;

    /// <summary>
    /// エラー画面のビューモデル。
    /// </summary>
    public class ErrorPageViewModel : ViewModelBase
    {
        private AutoNavigator _autoNavigator;

        private string _errorMessage;

        /// <summary>
        /// エラー画面のビューモデルのコンストラクタ。
        /// </summary>
        /// <param name="navigationService">ナビゲーションサービス。</param>
        /// <param name="app">HPアプリ。</param>
        public ErrorPageViewModel(
            INavigationService navigationService,
            IHpApp app
        )
        : base(navigationService)
        {
            // The status is captured when the page is built, so the predicate matches only that
            // status. For example, if the status is NoPermission here, s => s == lastStatus is
            // true only for NoPermission.
            var lastStatus = app.Status;
            _autoNavigator = new AutoNavigator(
                this, app, s => s == lastStatus);
        }

        /// <summary>
        /// 画面のナビゲートした際の処理。
        /// </summary>
        /// <param name="parameters">ナビゲートパラメータ。</param>
        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            // A non-string value leaves ErrorMessage null. It is set before base.OnNavigatedTo so
            // that NavigatedTo handlers already see the new text.
            ErrorMessage = parameters["Message"] as string;

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// エラーメッセージ。
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
            // SetProperty raises PropertyChanged only when the value actually changes.
            set { this.SetProperty(ref _errorMessage, value); }
        }
    }
}
