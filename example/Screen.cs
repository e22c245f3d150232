// What a person would see and touch: the page on screen as text, with a number for each element
// that can be tapped; an open side menu (part of the page), popup or alert is shown on top.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Velromex.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Velromex.Example
{
    /// <summary>
    /// Refresh, Tap and the walk methods run on the main thread and rebuild _lines and _targets on
    /// every call. WaitSettled runs on the reader thread and only reads _changed.
    /// </summary>
    class Screen
    {
        /// <summary>
        /// Holds the tappable elements in printed order; the number shown for a target is its index
        /// plus one.
        /// </summary>
        readonly List<(string Text, Action Tap)> _targets = new List<(string, Action)>();
        readonly List<string> _lines = new List<string>();
        /// <summary>
        /// The last printed screen. Because it starts empty, a blank screen is never printed.
        /// </summary>
        string _shown = "";
        /// <summary>
        /// When the printed screen last changed; WaitSettled measures quiet time from here.
        /// </summary>
        DateTime _changed = DateTime.UtcNow;

        /// <summary>
        /// Redraws on the main thread; prints only when something changed.
        /// </summary>
        public void Refresh()
        {
            _lines.Clear();
            _targets.Clear();
            var alert = FormsAppCompatActivity.CurrentAlert;
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var page = FormsAppCompatActivity.CurrentPage;
            if (page != null)
            {
                _lines.Add($"== {page.GetType().Name} ==");
                // Only the top layer is tappable. The page is tappable only when no popup or alert
                // is open, and the topmost popup only when there is no alert. Covered layers are
                // still printed, with their buttons shown as [-].
                Walk(page, popup == null && alert == null);
            }
            if (popup != null)
            {
                _lines.Add("== popup ==");
                Walk(popup, alert == null);
            }
            if (alert != null)
            {
                _lines.Add("== alert ==");
                Add(alert.Title);
                Add(alert.Message);
                if (alert.Accept != null)
                {
                    // Accept answers the alert with true and Cancel with false.
                    Target(alert.Accept, () => alert.SetResult(true));
                }
                if (alert.Cancel != null)
                {
                    Target(alert.Cancel, () => alert.SetResult(false));
                }
            }
            var text = string.Join(Environment.NewLine, _lines);
            // Each redraw builds the text again, but it is printed, and the change time moved,
            // only when it differs from what was last printed.
            if (text != _shown)
            {
                _shown = text;
                _changed = DateTime.UtcNow;
                Console.WriteLine(text);
                Console.WriteLine();
            }
        }

        /// <summary>
        /// Waits until the screen has not changed for a second (at most half a minute).
        /// </summary>
        public void WaitSettled()
        {
            var start = DateTime.UtcNow;
            // The first 300 ms give a just-posted command time to start changing the screen.
            // Without it, a screen that was already quiet for a second would end the wait at once.
            Thread.Sleep(300);
            // For example, if the screen changes at 0.2 s and 0.7 s, the wait ends near 1.7 s. A
            // screen that keeps changing, such as an animation, ends the wait after 30 s.
            while (DateTime.UtcNow - _changed < TimeSpan.FromSeconds(1) && DateTime.UtcNow - start < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Taps the element with that number, or the first whose text contains the given text.
        /// </summary>
        public bool Tap(string what)
        {
            // Refreshing first makes the numbers match the current screen.
            Refresh();
            // A number N selects index N-1, so "0" and negatives fail. Any other text picks the
            // first target containing it, ignoring case. Text that parses as a number is always
            // taken as a number.
            var index = int.TryParse(what, out var n) ? n - 1
                : _targets.FindIndex(t => t.Text.Contains(what, StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= _targets.Count)
            {
                return false;
            }
            _targets[index].Tap();
            return true;
        }

        void Add(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Continuation lines of multi-line text get the same indent.
                _lines.Add("  " + text.Replace("\n", "\n  "));
            }
        }

        void Target(string text, Action tap, bool enabled = true)
        {
            // A disabled target is printed as [-] and gets no number, so the targets after it keep
            // counting from the last enabled one.
            if (!enabled)
            {
                Add($"[-] {text}");
                return;
            }
            _targets.Add((text, tap));
            _lines.Add($"  [{_targets.Count}] {text}");
        }

        /// <summary>
        /// Only file images have a name; other image sources give null.
        /// </summary>
        static string ImageName(ImageSource source) => (source as FileImageSource)?.File;

        void Walk(Element element, bool tappable)
        {
            // A hidden element is skipped together with its whole subtree. Zero opacity hides any
            // element except a page.
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity == 0 && !(visual is Page)))
            {
                return;
            }
            // Once an element is disabled, everything below it is shown as not tappable.
            tappable &= !(element is VisualElement v) || v.IsEnabled;
            switch (element)
            {
                case CheckButton check:
                    // A CheckButton is shown as one checkbox line, [x] or [ ], and tapping it
                    // clicks its first inner Button. Its children are not walked.
                    var inner = check.LogicalDescendants().OfType<Button>().First();
                    Target($"[{(check.IsChecked ? "x" : " ")}] {check.Text}", () => ((IButtonController)inner).SendClicked(), tappable);
                    return;
                case Button button:
                    // A button without text takes its caption from the first input-transparent
                    // label beside it in the same layout. Failing that it uses its image file
                    // name, as "(name.png)", or else "(button)".
                    var overlay = (button.Parent as Layout)?.Children.OfType<Label>().FirstOrDefault(l => l.InputTransparent)?.Text;
                    var caption = !string.IsNullOrEmpty(button.Text) ? button.Text : overlay ?? $"({ImageName(button.ImageSource) ?? "button"})";
                    Target(caption, () => ((IButtonController)button).SendClicked(), tappable);
                    return;
                case Label label:
                    Add(label.Text ?? label.FormattedText?.ToString());
                    return;
                case Image image:
                    var name = ImageName(image.Source) ?? AnimationEffect.GetAnimationSource(image);
                    if (name != null)
                    {
                        Add($"(image {name})");
                    }
                    return;
                case ListView list:
                    WalkList(list, tappable);
                    return;
                // Only the bar's Left, Center and Right are walked, in that order, skipping empty
                // slots.
                case LcrLayout bar:
                    foreach (var side in new[] { bar.Left, bar.Center, bar.Right }.Where(s => s != null))
                    {
                        Walk(side, tappable);
                    }
                    return;
                // Any other view with a tap gesture becomes one target named (outside), and its
                // content is not walked.
                case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture:
                    Target("(outside)", () => gesture.SendTapped(view), tappable);
                    return;
            }
            // Elements that match none of the cases above, such as layouts, are walked through
            // their logical children.
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Walk(child, tappable);
            }
        }

        void WalkList(ListView list, bool tappable)
        {
            // A list without an enumerable items source shows nothing.
            if (!(list.ItemsSource is IEnumerable items))
            {
                return;
            }
            foreach (var item in items.Cast<object>().ToList())
            {
                // A template selector chooses a template for each item separately.
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                // Items whose template is missing or does not produce a Cell are left out.
                if (!(template?.CreateContent() is Cell cell))
                {
                    continue;
                }
                // A fresh cell is built for each item on every redraw; setting its binding context
                // makes its labels show that item's values.
                cell.BindingContext = item;
                // The non-empty label texts of a ViewCell are joined with two spaces; other cell
                // kinds give an empty line.
                var texts = (cell as ViewCell)?.View.SelfAndDescendants().OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)).ToList()
                    ?? new List<string>();
                var text = string.Join("  ", texts);
                if (cell.IsEnabled)
                {
                    // Tapping selects the item by setting SelectedItem. A disabled cell is printed
                    // without a number.
                    Target(text, () => list.SelectedItem = item, tappable);
                }
                else
                {
                    Add(text);
                }
            }
        }
    }

    /// <summary>
    /// Walks depth-first, parent before children, over logical children only. LogicalDescendants
    /// leaves out the element itself, and SelfAndDescendants includes it.
    /// </summary>
    static class ElementExtensions
    {
        public static IEnumerable<Element> LogicalDescendants(this Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(SelfAndDescendants);

        public static IEnumerable<Element> SelfAndDescendants(this Element element) => new[] { element }.Concat(element.LogicalDescendants());
    }
}
