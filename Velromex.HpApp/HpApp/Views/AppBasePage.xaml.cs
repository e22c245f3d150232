/*
 * Builds a page frame with a toolbar strip, a content area and a full-page overlay, each placed by
 * a bounds constraint recomputed from the iOS safe-area insets. The toolbar takes the top inset
 * plus a fixed height. The content fills what remains below it, optionally inset on the left,
 * right and bottom. The overlay covers the whole page. On iOS a back item is added or removed as
 * the page appears, and the hardware back button is offered to the view model first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velromex.Forms;
using Velromex.HpApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("ContentView")]
    public partial class AppBasePage : ContentPage
    {
        /// <summary>
        /// The callback shows or hides the overlay container directly, but it runs only when the
        /// value changes, so the initial visibility comes from the container itself.
        /// </summary>
        public static readonly BindableProperty ShowOverlapProperty = BindableProperty.Create(
            "ShowOverlap", typeof(bool), typeof(AppBasePage), false
            , propertyChanged: (b, o, n) =>
            {
                (b as AppBasePage).overlapParent.IsVisible = (bool)n;
            });

        /// <summary>
        /// Height added below the top safe-area inset; because it is public and static, a change
        /// affects every page.
        /// </summary>
        public static int _toolbarHeight = 46;
        private AppToolbarItem _backButtonItem = null;

        private bool _autoContentInset = true;

        public AppBasePage()
        {
            InitializeComponent();
            // Each expression reads Width, Height and the insets again every time layout runs, so
            // forcing layout is enough to reposition all three children.
            RelativeLayout.SetBoundsConstraint(appToolbar,
                    BoundsConstraint.FromExpression(() => GetToolbarBounds()));
            RelativeLayout.SetBoundsConstraint(contentParent,
                    BoundsConstraint.FromExpression(() => GetContentBounds()));
            RelativeLayout.SetBoundsConstraint(overlapParent,
                    BoundsConstraint.FromExpression(() => this.Bounds));
        }

        /// <summary>
        /// Lets callers refresh the back item before OnAppearing fires; repeating the call is
        /// harmless because the item is only inserted when absent.
        /// </summary>
        public void OnPageWillAppear()
        {
            UpdateBackButton();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdateBackButton();
        }

        private void UpdateBackButton()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                // An index above zero means another page lies beneath this one, so there is
                // somewhere to pop back to; the root page (0) or a page not in the stack (-1) gets
                // no back item.
                if (Array.IndexOf(Navigation.NavigationStack.ToArray(), this) > 0)
                {
                    if (_backButtonItem == null)
                    {
                        _backButtonItem = new AppToolbarItem()
                        {
                            Icon = new FileImageSource()
                            {
                                File = "cmn_return"
                            },
                            Command = new Command(async () =>
                            {
                                await Navigation.PopAsync();
                            })
                        };
                        // Position 0 keeps the back item leftmost, ahead of the page's own left
                        // items.
                        LeftToolbarItems.Insert(0, _backButtonItem);
                    }
                }
                else
                {
                    if (_backButtonItem != null)
                    {
                        LeftToolbarItems.Remove(_backButtonItem);
                        _backButtonItem = null;
                    }
                }
            }
        }

        public AppToolbar AppToolbar
        {
            get { return appToolbar; }
        }

        public IList<AppToolbarItem> LeftToolbarItems
        {
            get { return appToolbar.LeftToolbarItems; }
        }

        public IList<AppToolbarItem> RightToolbarItems
        {
            get { return appToolbar.RightToolbarItems; }
        }

        public View TitleView
        {
            get { return appToolbar.TitleView; }
            set { appToolbar.TitleView = value; }
        }

        public View ContentView
        {
            get { return contentParent.Content; }
            set { contentParent.Content = value; }
        }

        public View OverlapView
        {
            get { return overlapParent.Content; }
            set { overlapParent.Content = value; }
        }

        public bool ShowOverlap
        {
            get
            {
                return (bool)GetValue(ShowOverlapProperty);
            }
            set
            {
                SetValue(ShowOverlapProperty, value);
            }
        }

        /// <summary>
        /// A real change forces layout so the content constraint picks up the new setting;
        /// assigning the same value does nothing.
        /// </summary>
        public bool AutoContentInset
        {
            get { return _autoContentInset;  }
            set
            {
                if (value != _autoContentInset)
                {
                    _autoContentInset = value;
                    rootLayout.ForceLayout();
                }
            }
        }

        public Thickness SafeAreaInsets
        {
            get { return GetSafeAreaInsets(); }
        }

        protected override void OnPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName]
            string propertyName = null)
        {
            // Subclasses are notified first, then layout reruns so the toolbar and content bounds
            // use the new insets.
            if (propertyName == "SafeAreaInsets")
            {
                OnSafeAreaInsetsChanged();
                rootLayout.ForceLayout();
            }
            base.OnPropertyChanged(propertyName);
        }

        protected virtual void OnSafeAreaInsetsChanged()
        {
        }

        private Rectangle GetToolbarBounds()
        {
            Thickness insets = GetSafeAreaInsets();
            return new Rectangle(0, 0,
                Width,
                insets.Top + _toolbarHeight
            );
        }

        protected Rectangle GetContentBounds()
        {
            return GetContentBounds(AutoContentInset);
        }

        protected Thickness ContentInsets
        {
            // Top is zeroed because the toolbar already absorbs the top inset, leaving only side
            // and bottom insets for content drawn edge to edge.
            get
            {
                var insets = GetSafeAreaInsets();
                insets.Top = 0.0;
                return insets;
            }
        }
        protected Rectangle GetContentBounds(bool withInsets)
        {
            Thickness insets = GetSafeAreaInsets();
            double toolBarBottom = insets.Top + _toolbarHeight;
            // With insets of 44 top, 34 bottom and 0 at the sides on a 375 by 812 page, the
            // toolbar ends at 90. This branch gives 0, 90, 375, 688, while the other gives 0, 90,
            // 375, 722 and lets content run under the bottom inset.
            if (withInsets)
            {
                return new Rectangle(
                    insets.Left,
                    toolBarBottom,
                    Width - insets.HorizontalThickness,
                    Height - toolBarBottom - insets.Bottom
                );
            }
            else
            {
                return new Rectangle(
                    0,
                    toolBarBottom,
                    Width,
                    Height - toolBarBottom
                );
            }
        }
        protected Thickness GetSafeAreaInsets()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return (Thickness)GetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsetsProperty);
            }
            else
            {
                // On other platforms the toolbar sits at the very top and the content starts right
                // at the toolbar height.
                return new Thickness(0);
            }

        }

        protected override bool OnBackButtonPressed() {
            // If the binding context is not a ViewModelBase, the null-conditional yields null and
            // the base handling decides; otherwise the view model's answer is returned.
            return (BindingContext as ViewModelBase)?.OnBackButtonPressed() ??
                base.OnBackButtonPressed();
        }
    }
}
