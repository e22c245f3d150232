// Replacement for Xamarin.Forms.BehaviorsPack (not served here): runs a command for the tapped list item.
using System.Windows.Input;

namespace Xamarin.Forms.BehaviorsPack
{
    /// <summary>
    /// When a row is selected, runs Command with the item, or with the item's property named by
    /// PropertyPath, then clears the selection so the row can be tapped again.
    /// </summary>
    public class SelectedItemBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SelectedItemBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string PropertyPath { get; set; }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;
            bindable.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnBindingContextChanged;
            bindable.ItemSelected -= OnItemSelected;
            base.OnDetachingFrom(bindable);
        }

        void OnBindingContextChanged(object sender, System.EventArgs e) => BindingContext = ((ListView)sender).BindingContext;

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
            if (item == null)
            {
                return;
            }
            var parameter = PropertyPath == null ? item : item.GetType().GetProperty(PropertyPath)?.GetValue(item);
            ((ListView)sender).SelectedItem = null;
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}
