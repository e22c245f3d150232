/*
 * Builds the how-to-use menu. When an entry is chosen, it assembles the title, the top image name
 * and the detail blocks for that topic, then pushes the detail page with them. The detail arrays
 * are rebuilt on every tap from the current resource strings. An AppStatusWatcher given
 * AppStatus.Connected has a callback that goes back with modal navigation, the same step the close
 * command takes.
 */
using Velromex.HpApp.Models;
using Velromex.HpApp.Resx;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// 使い方のメニュー項目定義クラス
    /// </summary>
    public class HowToUseItem
    {
        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// タイプ
        /// </summary>
        public HowToUse Type { get; set; }
    }

    /// <summary>
    /// 使い方のメインメニュー
    /// </summary>
    public class HowToUseRootPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Bluetooth状態監視クラス
        /// </summary>
        private AppStatusWatcher _appStatusWatcher;

        /// <summary>
        /// メニュー一覧
        /// </summary>
        public IList<HowToUseItem> HowToUseItems { get; }

        /// <summary>
        /// 閉じるコマンド
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// メニューがクリックされたコマンド
        /// </summary>
        public ICommand MenuItemCommand { get; }

        /// <summary>
        /// 使い方メインメニューViewModel コンストラクタ
        /// </summary>
        public HowToUseRootPageViewModel(
            INavigationService navigationService,
            IHpApp app)
            : base(navigationService)
        {
            // The callback uses the injected navigationService, which is the same instance the
            // base class stores as NavigationService.
            _appStatusWatcher = new AppStatusWatcher(
                this,
                app,
                AppStatus.Connected,
                async () => { await navigationService.GoBackAsync(useModalNavigation: true); });

            // Each entry's Type is the value the view hands to MenuItemCommand. Each entry's Title
            // reads the same resource as the "Title" set in the matching switch case, so the two
            // must stay in step.
            HowToUseItems = new List<HowToUseItem>()
            {
                new HowToUseItem() { Title = AppResource.tutorial_music,             Type = HowToUse.ListenToMusic },
                new HowToUseItem() { Title = AppResource.tutorial_dial,              Type = HowToUse.ToTalk },
                new HowToUseItem() { Title = AppResource.control_noise_cancelling,   Type = HowToUse.Anc },
                new HowToUseItem() { Title = AppResource.sidedrawer_google_assistant,Type = HowToUse.GoogleAssistant }
            };

            CloseCommand = new Command(async () => { await navigationService.GoBackAsync(useModalNavigation: true); });

            // The detail page is pushed with useModalNavigation false. That is why the detail
            // page's own CloseCommand goes back non-modally, while this page's CloseCommand goes
            // back modally.
            MenuItemCommand = new Command<HowToUse>(async (item) =>
            {
                var param = new NavigationParameters();
                // An enum value with no case leaves param empty, but the detail page is still
                // pushed. Its own fallbacks then show no title, no image and an empty Details
                // array.
                switch (item)
                {
                    case HowToUse.ListenToMusic:
                        param.Add("Title", AppResource.tutorial_music);
                        // This is a file name, not an ImageSource. The detail page converts it
                        // with ImageSource.FromFile, so it must name a platform image resource.
                        param.Add("TopImage", "guide_illust_01");
                        // Three blocks, one per button image. A description prefixed with the
                        // bracketed long-tap label, such as "[<tutorial_long_tap>]
                        // <tutorial_next_track>", marks the action for a long press of that same
                        // button.
                        param.Add("Details", new HowToUseDetail[]
                        {
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_01",
                                Descriptions = new string[] { AppResource.tutorial_volume_up, $"[{AppResource.tutorial_long_tap}] {AppResource.tutorial_next_track}" }
                            },
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_02",
                                Descriptions = new string[] { AppResource.tutorial_volume_down, $"[{AppResource.tutorial_long_tap}] {AppResource.tutorial_start_track}" }
                            },
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_03",
                                Descriptions = new string[] { AppResource.tutorial_play_pause }
                            }
                        });
                        break;
                    case HowToUse.ToTalk:
                        param.Add("Title", AppResource.tutorial_dial);
                        // Uses the same top illustration as the music topic; only the descriptions
                        // differ.
                        param.Add("TopImage", "guide_illust_01");
                        // Same three button images as ListenToMusic. The third block lists three
                        // actions: a plain press, then a long tap and a double tap, each prefixed
                        // with its bracketed label.
                        param.Add("Details", new HowToUseDetail[]
                        {
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_01",
                                Descriptions = new string[] { AppResource.tutorial_volume_up }
                            },
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_02",
                                Descriptions = new string[] { AppResource.tutorial_volume_down }
                            },
                            new HowToUseDetail()
                            {
                                ImageName = "guide_button_03",
                                Descriptions = new string[] {
                                    AppResource.tutorial_dial_and_finish,
                                    $"[{AppResource.tutorial_long_tap}] {AppResource.tutorial_dial_not_disturb}",
                                    $"[{AppResource.tutorial_double_tap}] {AppResource.tutorial_redial}" }
                            }
                        });
                        break;
                    case HowToUse.Anc:
                        param.Add("Title", AppResource.control_noise_cancelling);
                        param.Add("TopImage", "guide_illust_02");
                        // A single block with no ImageName or Title; both stay null, so the detail
                        // view has only the two paragraphs to show.
                        param.Add("Details", new HowToUseDetail[]
                        {
                            new HowToUseDetail()
                            {
                                Descriptions = new string[] { AppResource.tutorial_noise_cancelling_explain_1, AppResource.tutorial_noise_cancelling_explain_2 }
                            }
                        });
                        break;
                    case HowToUse.GoogleAssistant:
                        param.Add("Title", AppResource.sidedrawer_google_assistant);
                        param.Add("TopImage", "guide_illust_03");
                        // Four blocks: an untitled introduction, two titled lists with Numbering =
                        // true, and a titled block without numbering.
                        param.Add("Details", new HowToUseDetail[]
                        {
                            new HowToUseDetail()
                            {
                                Descriptions = new string[] { AppResource.tutorial_assistant_explain_1 }
                            },
                            new HowToUseDetail()
                            {
                                Title = AppResource.tutorial_assistant_title_1,
                                Numbering = true,
                                Descriptions = new string[] {
                                    AppResource.tutorial_assistant_explain_8,
                                    AppResource.tutorial_assistant_explain_9,
                                    AppResource.tutorial_assistant_explain_10
                                }
                            },
                            new HowToUseDetail()
                            {
                                Title = AppResource.tutorial_assistant_title_2,
                                Numbering = true,
                                Descriptions = new string[] { AppResource.tutorial_assistant_explain_11, AppResource.tutorial_assistant_explain_12 }
                            },
                            new HowToUseDetail()
                            {
                                Title = AppResource.tutorial_assistant_title_3,
                                Descriptions = new string[] { AppResource.tutorial_assistant_explain_5 }
                            }
                        });
                        break;
                }

                // 画面遷移
                await NavigationService.NavigateAsync("HowToUseDetailPage", param, useModalNavigation: false);
            });
        }
    }
}
