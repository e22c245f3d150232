using Velromex.HpApp.Models;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// 使い方の詳細画面で使用する詳細情報クラス
    /// </summary>
    public class HowToUseDetail
    {
        /// <summary>
        /// 説明内に表示する画像リソースのキー
        /// </summary>
        public string ImageName { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 連番を表示するか
        /// </summary>
        public bool Numbering { get; set; }

        /// <summary>
        /// 説明文リスト
        /// </summary>
        public string[] Descriptions { get; set; }
    }

    /// <summary>
    /// 使い方の詳細画面ViewModel
    /// </summary>
    public class HowToUseDetailPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bluetooth状態監視クラス
        /// </summary>
        private AppStatusWatcher _appStatusWatcher;

        /// <summary>
        /// 上部表示領域へ表示する画像
        /// </summary>
        public ImageSource _topImage;

        /// <summary>
        /// 使い方詳細情報
        /// </summary>
        public HowToUseDetail[] _details;

        /// <summary>
        /// 使い方ルート画面へ戻るコマンド
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// 上部表示領域へ表示する画像
        /// </summary>
        public ImageSource TopImage
        {
            // _topImage and _details are public fields, so writes made directly to them bypass
            // SetProperty and raise no change notification.
            get { return _topImage; }
            private set { SetProperty(ref _topImage, value); }
        }

        /// <summary>
        /// 使い方詳細情報
        /// </summary>
        public HowToUseDetail[] Details
        {
            get { return _details; }
            private set { SetProperty(ref _details, value); }
        }

        /// <summary>
        /// 使い方詳細ViewModel コンストラクタ
        /// </summary>
        public HowToUseDetailPageViewModel(
            INavigationService navigationService,
            IHpApp app)
            : base(navigationService)
        {
            // Triggers a modal go-back when the app status is Connected.
            _appStatusWatcher = new AppStatusWatcher(
                this,
                app,
                AppStatus.Connected,
                async () => { await navigationService.GoBackAsync(useModalNavigation: true); });

            // The root page pushed this page inside its navigation page, so closing goes back to it.
            CloseCommand = new Command(async () => { await navigationService.GoBackAsync(useModalNavigation: false); });
        }

        /// <summary>
        /// 画面が呼び出される直前
        /// </summary>
        public override void OnNavigatingTo(NavigationParameters parameters)
        {
            // Parameters are read in OnNavigatingTo, so the bindings are filled before the page is
            // shown.
            Title = parameters["Title"] as string;
            var topImage = parameters["TopImage"] as string;
            // A missing TopImage gives a null image instead of a file lookup.
            TopImage = topImage != null ? ImageSource.FromFile(topImage) : null;
            // A missing or wrongly typed "Details" parameter becomes an empty array, so the list
            // never binds to null.
            Details = parameters["Details"] as HowToUseDetail[] ?? new HowToUseDetail[0];

            base.OnNavigatingTo(parameters);
        }
    }
}
