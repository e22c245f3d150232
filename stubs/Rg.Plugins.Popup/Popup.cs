// Replacement for Rg.Plugins.Popup (not served here): popup pages kept on a stack above the app's pages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation { get; set; }

        /// <summary>
        /// A popup does not handle back itself, so back closes it.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
    }

    /// <summary>
    /// Describes how a popup scales in and out; it is read by a renderer, which this host has not.
    /// </summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        event EventHandler Changed;

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        class PopupNavigationImpl : IPopupNavigation
        {
            readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack;

            public event EventHandler Changed;

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The popup is already shown");
                }
                page.Parent = Application.Current;
                _stack.Add(page);
                page.SendAppearing();
                Changed?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                var page = _stack.LastOrDefault() ?? throw new InvalidOperationException("No popup is shown");
                _stack.Remove(page);
                page.SendDisappearing();
                page.Parent = null;
                Changed?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// For the activity's back button: the top popup handles it, or is closed. False when no
        /// popup is shown, after calling the activity's own handling.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = Services.PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
            {
                Services.PopupNavigation.Instance.PopAsync();
            }
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// The app imports this namespace but calls none of its extensions.
    /// </summary>
    public static class NavigationExtensions
    {
    }
}
