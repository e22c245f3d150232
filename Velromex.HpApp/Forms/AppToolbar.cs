/*
 * Builds a custom toolbar from a three-slot layout: left buttons, a centered title and right
 * buttons, plus the toolbar item type those buttons come from. Adding or removing items in
 * LeftToolbarItems or RightToolbarItems raises CollectionChanged. toolbarItemsChanged then inserts
 * or removes ImageButtons in the matching horizontal StackLayout at the item-list indexes. Each
 * button binds its image to the item's Icon and runs the item's Command or activation on tap, and
 * the toolbar's binding context is copied to every item. LcrLayout gives the left and right slots
 * the same width so the center slot stays centered in the bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.Forms
{
    /// <summary>
    /// Thin subclass of ToolbarItem that adds no members. It gives the toolbar collections their
    /// own element type and passes every constructor argument to the base.
    /// </summary>
    public class AppToolbarItem : ToolbarItem
    {
        /// <summary>
        /// cons
        /// </summary>
        public AppToolbarItem()
        {

        }

        /// <summary>
        /// cons
        /// </summary>
        /// <param name="name"></param>
        /// <param name="icon"></param>
        /// <param name="activated"></param>
        /// <param name="order"></param>
        /// <param name="priority"></param>
        public AppToolbarItem(string name, string icon, System.Action activated, ToolbarItemOrder order = ToolbarItemOrder.Default, int priority = 0) :
            base(name, icon, activated, order, priority)
        {

        }
    }

    /// <summary>
    /// Custom ToolbarItem
    /// </summary>
    public class AppToolbar : ContentView
    {
        /// <summary>
        /// Width and height of each toolbar button, also used as the height of the root layout.
        /// </summary>
        public static readonly int ButtonSize = 44;
        /// <summary>
        /// Gap between neighboring buttons on the left and right sides. The title slot uses zero
        /// spacing.
        /// </summary>
        public static readonly int ButtonSpacing = 2;

        /// <summary>
        /// Root layout whose Left, Center and Right slots hold the three StackLayouts in _layouts.
        /// </summary>
        private LcrLayout _rootLayout;

        /// <summary>
        /// Index 0 holds the left buttons, 1 the title and 2 the right buttons. toolbarItemsChanged
        /// and TitleView rely on these fixed indexes.
        /// </summary>
        private StackLayout[] _layouts;

        /// <summary>
        /// Default title content, shown in slot 1 whenever TitleView is null.
        /// </summary>
        private LabelEx _titleLabel;

        private View _titleView;

        /// <summary>
        /// Backing collection whose change events drive the left button stack. LeftToolbarItems
        /// points at this same instance.
        /// </summary>
        private ObservableCollection<AppToolbarItem> _leftItems = new ObservableCollection<AppToolbarItem>();

        /// <summary>
        /// Backing collection for the right button stack, exposed as RightToolbarItems.
        /// </summary>
        private ObservableCollection<AppToolbarItem> _rightItems = new ObservableCollection<AppToolbarItem>();

        /// <summary>
        /// cons
        /// </summary>
        public AppToolbar()
        {
            // root
            this._rootLayout = new LcrLayout()
            {
                HeightRequest = ButtonSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(8, 0, 8, 2)
            };

            // Word wrapping lets a long title break into lines inside the center slot, which
            // LcrLayout limits to the width left after reserving both side slots.
            this._titleLabel = new LabelEx()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                AutoFit = true
            };

            this._layouts = new StackLayout[3]
            {
                // Left
                new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = ButtonSpacing,
                },

                // Title
                new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = { this._titleLabel }
                },

                // Right
                new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = ButtonSpacing,
                }
            };
            // Assigning the slots adds each StackLayout to the root's children through LcrLayout's
            // setters.
            this._rootLayout.Center = this._layouts[1];
            this._rootLayout.Left = this._layouts[0];
            this._rootLayout.Right = this._layouts[2];
            this.Content = this._rootLayout;

            // observer
            this._leftItems.CollectionChanged += (s, e) => toolbarItemsChanged(this._layouts[0], this._leftItems, e);
            // Each handler is tied to its own layout and collection, so changes on one side never
            // touch the other side's buttons.
            this._rightItems.CollectionChanged += (s, e) => toolbarItemsChanged(this._layouts[2], this._rightItems, e);

            // Attach and bind local collection
            this.LeftToolbarItems = this._leftItems;
            // The public properties hold the same instances, so Add or Remove on them reaches the
            // handlers above. Only changes to _leftItems and _rightItems produce buttons.
            this.RightToolbarItems = this._rightItems;
        }

        /// <summary>
        /// 左側のToolbarItemList
        /// </summary>
        public IList<AppToolbarItem> LeftToolbarItems { get; internal set; }

        /// <summary>
        /// 右側のToolbarItemList
        /// </summary>
        public IList<AppToolbarItem> RightToolbarItems { get; internal set; }

        /// <summary>
        /// Changing Title writes the new string straight into the title label. The label stays out
        /// of the bar while a TitleView is set.
        /// </summary>
        public static BindableProperty TitleProperty = BindableProperty.Create(
            propertyName: "Title",
            returnType: typeof(string),
            declaringType: typeof(AppToolbar),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (BindableObject b, object o, object n) => (b as AppToolbar)._titleLabel.Text = (string)n);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Style changes are copied onto the title label only, not onto a TitleView.
        /// </summary>
        public static BindableProperty TitleStyleProperty = BindableProperty.Create(
            propertyName: "TitleStyle",
            returnType: typeof(Style),
            declaringType: typeof(AppToolbar),
            defaultValue: default(Style),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (BindableObject b, object o, object n) => (b as AppToolbar)._titleLabel.Style = (Style)n);

        /// <summary>
        /// タイトルのスタイル
        /// </summary>
        public Style TitleStyle
        {
            get { return (Style)GetValue(TitleStyleProperty); }
            set { SetValue(TitleStyleProperty, value); }
        }

        /// <summary>
        /// A new non-null view replaces the label or the previous view in slot 1. Setting null
        /// removes the view and puts the label back.
        /// </summary>
        public View TitleView
        {
            get
            {
                return this._titleView;
            }
            set
            {
                if (value != this._titleView)
                {
                    if (this._titleView != null)
                    {
                        this._layouts[1].Children.Remove(this._titleView);
                    }
                    this._titleView = value;

                    if (this._titleView != null)
                    {
                        // Removing the label matters only when switching from label to view. If a
                        // view was already shown, the label is absent and nothing is removed.
                        this._layouts[1].Children.Remove(this._titleLabel);
                        this._layouts[1].Children.Add(this._titleView);
                    }
                    else
                    {
                        // Reached only when a view is being cleared, so the label takes the
                        // removed view's place.
                        this._layouts[1].Children.Add(this._titleLabel);
                    }
                }
            }
        }

        /// <summary>
        /// Items are held only in the lists, not in the layout, so the new binding context is
        /// copied to each item by hand. Bindings on an item then resolve against the toolbar's
        /// context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            foreach (var item in this.LeftToolbarItems)
            {
                SetInheritedBindingContext(item, this.BindingContext);
            }

            foreach (var item in this.RightToolbarItems)
            {
                SetInheritedBindingContext(item, this.BindingContext);
            }
        }

        /// <summary>
        /// ToolbarItem変更時の処理
        /// </summary>
        private void toolbarItemsChanged(StackLayout layout, ObservableCollection<AppToolbarItem> items, NotifyCollectionChangedEventArgs e)
        {
            // Event indexes are positions in the item list and are used directly as child
            // positions in the stack, matching each item to the button at the same position.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    InsertButton(layout, e.NewStartingIndex, e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveButton(layout, e.OldStartingIndex, e.OldItems);
                    break;

                // A move is handled as a removal at the old index followed by an insertion at the
                // new one. For example, moving item 0 to 2 removes child 0 and builds a new button
                // at 2.
                case NotifyCollectionChangedAction.Move:
                    RemoveButton(layout, e.OldStartingIndex, e.OldItems);
                    InsertButton(layout, e.NewStartingIndex, e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Replace removes as many children as there are new items, starting at the
                    // replaced position, then builds fresh buttons for the new items.
                    RemoveButton(layout, e.NewStartingIndex, e.NewItems);
                    InsertButton(layout, e.NewStartingIndex, e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Clearing the collection raises Reset with no item lists, so all buttons in
                    // this stack are dropped at once.
                    layout.Children.Clear();
                    break;
            }
        }

        /// <summary>
        /// Buttonの削除
        /// </summary>
        private void RemoveButton(StackLayout layout, int startingIndex, System.Collections.IList items)
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var index = startingIndex + i;
                    // Positions past the end of the stack end the loop instead of throwing.
                    if (index >= layout.Children.Count)
                    {
                        break;
                    }
                    layout.Children.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Buttonの挿入
        /// </summary>
        private void InsertButton(StackLayout layout, int startingIndex, System.Collections.IList items)
        {
            // Buttons go in item order at consecutive positions from startingIndex. Each item
            // first receives the toolbar's current binding context so its bindings resolve.
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i] as AppToolbarItem;
                SetInheritedBindingContext(item, this.BindingContext);
                layout.Children.Insert(startingIndex + i, NewButton(item));
            }
        }

        private Button NewButton(AppToolbarItem item)
        {
            ImageButton button = new ImageButton()
            {
                WidthRequest = ButtonSize,
                HeightRequest = ButtonSize,
                BackgroundColor = Color.Transparent
            };

            // The binding source is the item itself, so a later change to the item's Icon updates
            // the button image.
            button.SetBinding(Button.ImageProperty, new Binding("Icon", BindingMode.Default, null, null, null, item));

            // A tap runs the item's Command if CanExecute returns true. Items that have no Command
            // are activated, which runs their activated action.
            button.Clicked += (s, e) =>
            {
                // When a Command exists but CanExecute returns false, the tap does nothing.
                if (item.Command?.CanExecute(item.CommandParameter) ?? false)
                {
                    item.Command.Execute(item.CommandParameter);
                }
                else if (item.Command == null)
                {
                    ((IMenuItemController)item).Activate();
                }
            };

            return button;
        }

        /// <summary>
        /// Animates only the root layout's opacity over 200 ms. The toolbar keeps its place and
        /// size while faded out.
        /// </summary>
        public void Fade(bool fadeIn)
        {
            if (fadeIn)
            {
                this._rootLayout.FadeTo(1, 200);
            }
            else
            {
                this._rootLayout.FadeTo(0, 200);
            }  
        }
    }

    /// <summary>
    /// custom layout
    /// </summary>
    public class LcrLayout : Layout<View>
    {
        /// <summary>
        /// Each slot view is also held in the layout's child collection. The setters keep the field
        /// and the collection in step and raise a property change.
        /// </summary>
        private View _left;

        private View _center;

        private View _right;

        public View Left
        {
            get { return this._left; }
            set
            {
                // The old view leaves the child collection before the new one joins, so replacing
                // a slot leaves no stale child behind.
                if (value != this._left)
                {
                    var old = _left;
                    _left = value;

                    if (old != null)
                    {
                        ChildCollection.Remove(old);
                    }

                    if (_left != null)
                    {
                        ChildCollection.Add(_left);
                    }

                    OnPropertyChanged(nameof(Left));
                }
            }
        }

        public View Center
        {
            get { return this._center; }
            set
            {
                // Same replace-and-notify steps as Left, for the middle slot.
                if (value != this._center)
                {
                    var old = _center;
                    _center = value;

                    if (old != null)
                    {
                        ChildCollection.Remove(old);
                    }

                    if (_center != null)
                    {

                        ChildCollection.Add(_center);
                    }

                    OnPropertyChanged(nameof(Center));
                }
            }
        }

        public View Right
        {
            get { return this._right; }
            set
            {
                // Same replace-and-notify steps as Left, for the right slot.
                if (value != this._right)
                {
                    var old = _right;
                    _right = value;

                    if (old != null)
                    {
                        ChildCollection.Remove(old);
                    }

                    if (_right != null)
                    {

                        ChildCollection.Add(_right);
                    }

                    OnPropertyChanged(nameof(Right));
                }
            }
        }

        /// <summary>
        /// Reads the layout's non-public InternalChildren property by reflection so the slot
        /// setters can add and remove children. It yields null if that property is not found.
        /// </summary>
        private ObservableCollection<Element> ChildCollection =>
                        GetType().GetProperty("InternalChildren", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(this)
                                        as ObservableCollection<Element>;

        /// <summary>
        /// Both sides count as the wider one when reserving space. With left 44 and right 90, a 375
        /// constraint leaves 375 - 180 = 195 for the center measure, but the requested width sums
        /// the actual widths: 44 + center + 90.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var leftSize = this.Left?.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins) ?? new SizeRequest();
            var rightSize = this.Right?.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins) ?? new SizeRequest();

            var sideWidth = Math.Max(leftSize.Request.Width, rightSize.Request.Width);
            var centerSize = this.Center?.Measure(widthConstraint - sideWidth * 2, heightConstraint, MeasureFlags.IncludeMargins) ?? new SizeRequest();

            // width
            var totalWidth = leftSize.Request.Width + centerSize.Request.Width + rightSize.Request.Width;

            // height
            var maxHeight = Math.Max(leftSize.Request.Height, Math.Max(centerSize.Request.Height, rightSize.Request.Height));

            // minimum width
            var minWidth = leftSize.Minimum.Width + centerSize.Minimum.Width + rightSize.Minimum.Width;

            // minimum height
            var minHeight = Math.Max(leftSize.Minimum.Height, Math.Max(centerSize.Minimum.Height, rightSize.Minimum.Height));

            return new SizeRequest(new Size(totalWidth, maxHeight), new Size(minWidth, minHeight));
        }

        /// <summary>
        /// Both side slots get the larger of the two requested widths, so the center rectangle sits
        /// symmetrically. Each slot is vertically centered and capped at the bar height.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var leftSize = this.Left?.Measure(width, height, MeasureFlags.IncludeMargins) ?? new SizeRequest();
            var rightSize = this.Right?.Measure(width, height, MeasureFlags.IncludeMargins) ?? new SizeRequest();

            // Left
            var sideWidth = Math.Max(leftSize.Request.Width, rightSize.Request.Width);
            // top is the child's height capped at the bar height, and (height - top) / 2 centers
            // it. For example, a 30-high stack in a 44-high bar sits at y + 7.
            var top = Math.Min(leftSize.Request.Height, height);
            this.Left?.Layout(new Rectangle(x, y + (height - top) / 2, sideWidth, top));

            // right
            top = Math.Min(rightSize.Request.Height, height);
            // The right slot is right-aligned, with its left edge at x + width - sideWidth.
            this.Right?.Layout(new Rectangle((x + width - sideWidth), y + (height - top) / 2, sideWidth, top));

            // Center
            var centerSize = this.Center?.Measure(width - sideWidth * 2, height, MeasureFlags.IncludeMargins) ?? new SizeRequest();
            // The center is capped to the space between the sides and centered on the whole bar
            // width. Width 375, sideWidth 90 and a center request of 120 give a left edge of x +
            // 127.5.
            var centerWidth = Math.Min((width - sideWidth * 2), centerSize.Request.Width);
            top = Math.Min(centerSize.Request.Height, height);
            this.Center?.Layout(new Rectangle((x + (width - centerWidth) / 2), y + (height - top) / 2, centerWidth, top));
        }
    }
}
