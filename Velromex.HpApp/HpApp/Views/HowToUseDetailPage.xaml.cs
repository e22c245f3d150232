/*
 * Rebuilds a how-to detail view whenever its view model reports a new Details array. When the
 * binding context becomes a HowToUseDetailPageViewModel, the page listens to its PropertyChanged
 * event, and a change to Details clears and refills detailsLayout. Each entry becomes a vertical
 * block with an optional title and description labels, and the block sits beside an image when the
 * entry names one. The scroll view's margin follows the safe-area insets.
 */
using System.ComponentModel;

using Xamarin.Forms;
using Prism.Commands;

using Velromex.HpApp.ViewModels;

namespace Velromex.HpApp.Views
{
    public partial class HowToUseDetailPage : AppBasePage
    {
        public HowToUseDetailPage()
        {
            InitializeComponent();
        }

        protected override void OnSafeAreaInsetsChanged()
        {
            // Keeps the scrollable content clear of the safe-area insets whenever they change.
            scrollView.Margin = ContentInsets;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only this view model type is watched; any other binding context leaves the details
            // unchanged.
            if(BindingContext is HowToUseDetailPageViewModel vm) {
                vm.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are ignored; only a new Details value rebuilds the layout.
            if(e.PropertyName == nameof(HowToUseDetailPageViewModel.Details)) {
                OnDetailsChanged((sender as HowToUseDetailPageViewModel).Details);
            }
        }

        void OnDetailsChanged(HowToUseDetail[] details)
        {
            // Batching defers layout passes so clearing and re-adding every child costs one layout
            // update, committed at the end of the method.
            detailsLayout.BatchBegin();
            detailsLayout.Children.Clear();

            foreach(var data in details) {
                var layout = new StackLayout {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 4f,
                };
                // Entries with a null or empty title get no heading label.
                if(!data.Title.IsNullOrEmpty()) {
                    layout.Children.Add(new Label {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Text = data.Title,
                        Style = Application.Current.Resources["howToDetailTitle"] as Style
                    });
                }
                if(data.Descriptions != null) {
                    // Without a title, the descriptions take the title style so the first visible
                    // text still reads as a heading.
                    var textStyleKey = data.Title.IsNullOrEmpty() ? "howToDetailTitle" : "howToDetailDescription";
                    var textStyle = Application.Current.Resources[textStyleKey] as Style;
                    // The counter restarts at 1 for each entry; three numbered descriptions get
                    // the prefixes 1., 2. and 3.
                    int number = 1;
                    foreach(var description in data.Descriptions) {
                        if(data.Numbering) {
                            var l = new StackLayout { Orientation = StackOrientation.Horizontal };
                            // The number sits in its own non-wrapping label to the left of the
                            // description text.
                            l.Children.Add(new Label {
                                HorizontalOptions = LayoutOptions.Fill,
                                Text = $"{number++}.",
                                LineBreakMode = LineBreakMode.NoWrap,
                                Style = textStyle,
                            });
                            l.Children.Add(new Label {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Text = description,
                                Style = textStyle
                            });
                            layout.Children.Add(l);
                        }
                        else {
                            layout.Children.Add(new Label {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Text = description,
                                Style = textStyle
                            });
                        }
                    }
                }
                // With an image, the entry's block goes to the right of it in a horizontal row;
                // otherwise the block is added directly.
                if(data.ImageName != null) {
                    var outerLayout = new StackLayout {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 23f 
                    };
                    outerLayout.Children.Add(new Image {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = ImageSource.FromFile(data.ImageName)
                    });
                    outerLayout.Children.Add(layout);
                    detailsLayout.Children.Add(outerLayout);
                }
                else {
                    detailsLayout.Children.Add(layout);
                }
            }
            detailsLayout.BatchCommit();
        }
    }
}
