/*
 * Code-behind that mirrors view model state onto the page's controls. It subscribes to the view
 * model's property changes while the page is shown and unsubscribes when it disappears. A change
 * to ShowMenu animates the side drawer in or out, a change to AncStatus sets which of the three
 * mode buttons is checked, and a change to UpdateStatus recomputes bottom padding. Safe-area
 * insets pad the drawer and feed the same padding calculation.
 */
namespace Velromex.HpApp.Views
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Velromex.Ble;
    using Velromex.Forms;
    using Velromex.HpApp.Cells;
    using Velromex.HpApp.ViewModels;
    using Prism.Mvvm;
    using Rg.Plugins.Popup.Extensions;
    using Xamarin.Forms;

    /// <summary>
    /// デバイスコントロールページ.
    /// </summary>
    public partial class DeviceControlPage : AppBasePage
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DeviceControlPage()
        {
            try
            {
                this.InitializeComponent();

                // Applies the current insets right away. While the binding context is not yet the
                // view model, the layout step inside leaves the padding untouched.
                this.OnSafeAreaInsetsChanged();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // Rethrows after logging, so a failed construction still fails for the caller.
                throw;
            }
        }

        /// <summary>
        /// ページ表示時のイベントハンドラです.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = this.BindingContext as DeviceControlPageViewModel;
            // This subscription is paired with the removal in OnDisappearing, so alternating
            // appear and disappear calls keep at most one handler attached.
            viewModel.PropertyChanged += this.ViewModel_PropertyChanged;

            if (viewModel.TitleImage is not null)
            {
                this.TitleView = new Image
                {
                    Source = viewModel.TitleImage,
                };
            }
            else
            {
                this.TitleView = null;
            }

            // Brings the buttons and padding up to date, because changes made while the page was
            // hidden raised no handler here.
            this.UpdateAncStatus();
            this.UpdateLayout();
        }

        /// <summary>
        /// ページ非表示時のイベントハンドラです.
        /// </summary>
        protected override void OnDisappearing()
        {
            if (this.BindingContext is DeviceControlPageViewModel viewModel)
            {
                viewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            }

            base.OnDisappearing();
        }

        protected override void OnSafeAreaInsetsChanged()
        {
            var insets = this.GetSafeAreaInsets();

            // Only the top and bottom insets are applied, which keeps the drawer's content clear
            // of the status bar and home indicator.
            this.sidedrawer.Padding = new Thickness(
                left: 0,
                top: insets.Top,
                right: 0,
                bottom: insets.Bottom);

            this.UpdateLayout();
        }

        private void UpdateLayout()
        {
            if (this.BindingContext is DeviceControlPageViewModel viewModel)
            {
                var contentInsets = this.ContentInsets;

                // While Updating is true, the base layout drops its bottom inset padding.
                // Otherwise the inset keeps content above the screen edge.
                if (viewModel.Updating)
                {
                    this.ancBaseLayout.Padding = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    this.ancBaseLayout.Padding = new Thickness(0, 0, 0, contentInsets.Bottom);
                }

                // The status bar height grows by the inset, e.g. a bottom inset of 34 gives 84.
                this.updateStatusLayout.HeightRequest = 50 + contentInsets.Bottom;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DeviceControlPageViewModel.ShowMenu):
                    if (this.BindingContext is DeviceControlPageViewModel viewModel)
                    {
                        this.ShowMenu(viewModel.ShowMenu);
                    }

                    break;

                case nameof(DeviceControlPageViewModel.AncStatus):
                    this.UpdateAncStatus();
                    break;

                case nameof(DeviceControlPageViewModel.UpdateStatus):
                    this.UpdateLayout();
                    break;
            }
        }

        private async void ShowMenu(bool show)
        {
            // Skips the call when the requested state already matches ShowOverlap, so repeated
            // notifications do not restart the animation.
            if (show != this.ShowOverlap)
            {
                if (show == true)
                {
                    // Set before animating so the overlay is visible during the 250 ms fade-in and
                    // slide.
                    this.ShowOverlap = true;

                    await Task.WhenAll(
                        this.menuBackground.FadeTo(1.0, 250),
                        this.sidedrawer.TranslateTo(0, 0, 250));
                }
                else
                {
                    // Slides the drawer left by its own width to move it fully off screen.
                    // ShowOverlap is cleared only after both animations finish.
                    await Task.WhenAll(
                        this.menuBackground.FadeTo(0.0, 250),
                        this.sidedrawer.TranslateTo(-this.sidedrawer.Width, 0, 250));

                    this.ShowOverlap = false;
                }
            }
        }

        private void UpdateAncStatus()
        {
            if (this.BindingContext is DeviceControlPageViewModel viewModel)
            {
                var status = viewModel.AncStatus;

                // Exactly one button is checked when the status is Off, On or HearThrough. Any
                // other value leaves all three unchecked.
                this.ancOffButton.IsChecked = status == AncStatus.Off;
                this.ancOnButton.IsChecked = status == AncStatus.On;
                this.ancHearThroughButton.IsChecked = status == AncStatus.HearThrough;
            }
        }
    }
}
