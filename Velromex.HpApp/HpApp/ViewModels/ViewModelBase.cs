/*
 * Shared base for the page view models. It stores the navigation service and a bindable Title, and
 * turns Prism's navigated-to and navigated-from callbacks into plain events that other objects
 * holding the view model can subscribe to. A subclass that overrides OnNavigatedTo or
 * OnNavigatedFrom must call the base method, or the events are not raised; the subclasses here set
 * their own state first and then call it.
 */
using System;

using Prism.Commands;
using Prism.Mvvm;

namespace Velromex.HpApp.ViewModels
{
    using Pcl = Xamarin.Forms.PlatformConfiguration;
    using Prism.Navigation;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using XForms = Xamarin.Forms;

    /// <summary>
    /// 画面ビューモデルのベース。
    /// </summary>
    public class ViewModelBase : BindableBase,
        INavigationAware, INavigatedAware, INavigatingAware, IDestructible
    {
        private string _title;

        /// <summary>
        /// ナビゲーションサービス。
        /// </summary>
        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// ナビゲート後イベント。
        /// </summary>
        public event EventHandler NavigatedTo;

        /// <summary>
        /// ナビゲート前イベント。
        /// </summary>
        public event EventHandler NavigatedFrom;

        /// <summary>
        /// 画面のタイトル文字列
        /// </summary>
        public string Title
        {
            get { return _title; }
            // SetProperty notifies bindings only on a real change; setting the same string twice
            // raises PropertyChanged once.
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="navigationService">ナビゲーションサービス。</param>
        public ViewModelBase(INavigationService navigationService)
        {
            // Set once here; the private setter keeps subclasses from replacing it.
            NavigationService = navigationService;
        }

        /// <summary>
        /// ナビゲート先の画面ビューモデルがロードされる前に呼び出されます。
        /// </summary>
        /// <param name="parameters">ナビゲートパラメータ。</param>
        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
        }

        /// <summary>
        /// 画面ビューモデルがナビゲートされた時に呼び出されます。
        /// </summary>
        /// <param name="parameters">ナビゲートパラメータ。</param>
        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
            // Raised with empty args and the view model as sender. When a subclass calls base
            // last, this runs after the subclass's own work.
            NavigatedTo?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 画面ビューモデルからナビゲートされた時に呼び出されます。
        /// </summary>
        /// <param name="parameters">ナビゲートパラメータ。</param>
        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
            // StartupPageViewModel removes its status handler before calling this method, so
            // handlers of this event run after that removal.
            NavigatedFrom?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 戻るボタンが押下された時の挙動を定義します
        /// </summary>
        /// <returns>true以外が返却されると、戻るナビゲーションはキャンセルされます。</returns>
        public virtual bool OnBackButtonPressed()
        {
            // The base always returns false; a subclass overrides this method to change the
            // result.
            return false;
        }

        /// <summary>
        /// 画面が不要になった際の後始末を行います。
        /// </summary>
        public virtual void Destroy()
        {
        }
    }
}
