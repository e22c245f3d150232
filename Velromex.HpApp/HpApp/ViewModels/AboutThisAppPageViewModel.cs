/*
 * Backs the about-this-app screen with a fixed list of three rows: the version, the privacy policy
 * and the license info. Its commands close the page, reset the app after a yes/no prompt, and act
 * on row taps. The tap handler tells rows apart by comparing references against Items, so the
 * order of that array matters. While a reset runs, IsResetting is true and CanOperation is false,
 * which lets bindings disable controls.
 */
using Velromex.HpApp.Models;
using Velromex.HpApp.Views;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using AppResources = Velromex.HpApp.Resx.AppResource;

namespace Velromex.HpApp.ViewModels
{
    public class AboutThisAppPageViewModel : ViewModelBase
    {
        public AboutThisAppPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IAppInfo appInfo, IHpApp app)
            : base(navigationService)
        {
            // MenuItemCommand compares taps against Items[1] and Items[2], so reordering this
            // array changes what each tap does.
            Items = new object[]
            {
                new TitleAndTextItem() { Title = AppResources.info_version, Text = appInfo.Version },
                new TextItem() { Text = AppResources.info_privacy_policy },
                new TextItem() { Text = AppResources.info_license_info },
            };

            CloseCommand = new DelegateCommand(async () =>
            {
                await navigationService.GoBackAsync(null, true);
            });

            ResetCommand = new DelegateCommand(async () =>
            {
                bool result = await pageDialogService.DisplayAlertAsync(AppResources.info_reset, AppResources.info_query_reset, AppResources.info_yes, AppResources.info_no);
                if (result)
                {
                    // IsResetting brackets the awaited reset, so CanOperation reads false for its
                    // whole duration and the page goes back only afterwards.
                    IsResetting = true;
                    await app.Reset();
                    IsResetting = false;

                    await navigationService.GoBackAsync(null, true);
                }
            });

            MenuItemCommand = new DelegateCommand<object>(async (item) =>
            {
                // Matching is by reference, so only the exact objects held in Items trigger an
                // action; a tap on the version row does nothing.
                if (item == Items[1])
                {
                    Device.OpenUri(new Uri("https://www.vendor.example/privacy/"));
                }
                else if (item == Items[2])
                {
                    await NavigationService.NavigateAsync(nameof(LicenseListPage));
                }
            });
        }

        public IReadOnlyList<object> Items { get; }

        public ICommand CloseCommand { get; }

        public ICommand ResetCommand { get; }

        public ICommand MenuItemCommand { get; }

        public bool IsResetting
        {
            get => _resetting;
            set
            {
                // SetProperty returns true only when the value actually changed, so CanOperation
                // is re-announced only on a real change.
                if(SetProperty(ref _resetting, value))
                {
                    RaisePropertyChanged(nameof(CanOperation));
                }
            }
        }
        private bool _resetting = false;

        public bool CanOperation => !IsResetting;
    }
}
