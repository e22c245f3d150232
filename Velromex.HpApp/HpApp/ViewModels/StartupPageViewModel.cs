/*
 * Drives app startup. While the page is current, it listens for app status changes and has the App
 * object re-attach its status handling on each one. On arrival, it resumes the app.
 */
using System;

using Pcl = Xamarin.Forms.PlatformConfiguration;
using Prism.Navigation;

namespace Velromex.HpApp.ViewModels
{
    using Velromex.HpApp.Models;

    /// <summary>
    /// アプリ開始画面のビューモデル。
    /// </summary>
    public class StartupPageViewModel : ViewModelBase
    {
        private IHpApp _app;

        /// <summary>
        /// アプリ開始画面のビューモデル。
        /// </summary>
        /// <param name="app">HPアプリ。</param>
        /// <param name="navigationService">ナビゲーションサービス。</param>
        public StartupPageViewModel(IHpApp app, INavigationService navigationService)
        : base(navigationService)
        {
            _app = app;
        }

        /// <summary>
        /// 画面がナビゲートした際の処理。
        /// </summary>
        /// <param name="parameters">ナビゲートパラメータ。</param>
        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            // The handler is subscribed before Resume, so a status change raised during Resume is
            // already caught. Each arrival must be matched by an OnNavigatedFrom, or repeated
            // visits stack duplicate handlers.
            _app.AppStatusChanged += AppStatusChanged;

            base.OnNavigatedTo(parameters);

            // Because this method is async void, the navigation service does not wait for Resume,
            // and exceptions from it are not returned to the caller.
            await _app.Resume();
        }

        /// <summary>
        /// 画面からナビゲートした際の処理。
        /// </summary>
        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            _app.AppStatusChanged -= AppStatusChanged;
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Application.Current must be an App; any other type makes the cast yield null, and the
        /// call then throws NullReferenceException.
        /// </summary>
        private void AppStatusChanged(object sender, EventArgs e)
        {
            (Xamarin.Forms.Application.Current as App).AttachAppStatus();
        }


    }
}
