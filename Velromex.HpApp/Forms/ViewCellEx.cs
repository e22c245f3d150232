/*
 * A list cell whose view is a vertical stack holding a content slot and, optionally, a thin
 * separator below it, with bindable colour and image settings. Only SeparatorColor changes the
 * layout in this code: OnPropertyChanged adds, recolours or removes the separator as that property
 * changes.
 */
using System.Runtime.CompilerServices;
namespace Velromex.Forms
{
	public class ViewCellEx : Xamarin.Forms.ViewCell
	{
		/// <summary>
		/// BackgroundColor and SelectedColor default to yellow. SeparatorColor defaults to
		/// transparent, so no separator exists until a visible colour is set.
		/// </summary>
		public static readonly Xamarin.Forms.BindableProperty BackgroundColorProperty = Xamarin.Forms.BindableProperty.Create("BackgroundColor", typeof(Xamarin.Forms.Color), typeof(ViewCellEx), Xamarin.Forms.Color.Yellow);
		public static readonly Xamarin.Forms.BindableProperty SelectedColorProperty = Xamarin.Forms.BindableProperty.Create("SelectedColor", typeof(Xamarin.Forms.Color), typeof(ViewCellEx), Xamarin.Forms.Color.Yellow);
		public static readonly Xamarin.Forms.BindableProperty BackgroundImageProperty = Xamarin.Forms.BindableProperty.Create("BackgroundImage", typeof(string), typeof(ViewCellEx));
		public static readonly Xamarin.Forms.BindableProperty SelectedImageProperty = Xamarin.Forms.BindableProperty.Create("SelectedImage", typeof(string), typeof(ViewCellEx));
		public static readonly Xamarin.Forms.BindableProperty SeparatorColorProperty = Xamarin.Forms.BindableProperty.Create("SeparatorColor", typeof(Xamarin.Forms.Color), typeof(ViewCellEx), Xamarin.Forms.Color.Transparent);
		Xamarin.Forms.StackLayout _baseStack;
		Xamarin.Forms.ContentView _contentViewBase;
		Xamarin.Forms.View _separator;
		public ViewCellEx()
		{
			// Zero spacing keeps the separator flush against the content above it.
			_baseStack = new Xamarin.Forms.StackLayout() {
				HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
				VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
				Orientation = Xamarin.Forms.StackOrientation.Vertical,
				Spacing = 0,
			};
			_contentViewBase = new Xamarin.Forms.ContentView() {
				HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
				VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
			};
			_baseStack.Children.Add(_contentViewBase);
			View = _baseStack;
		}
		public Xamarin.Forms.Color BackgroundColor
		{
			get { return (Xamarin.Forms.Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}
		public Xamarin.Forms.Color SelectedColor
		{
			get { return (Xamarin.Forms.Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}
		public string BackgroundImage
		{
			get { return (string)GetValue(BackgroundImageProperty); }
			set { SetValue(BackgroundImageProperty, value); }
		}
		public string SelectedImage
		{
			get { return (string)GetValue(SelectedImageProperty); }
			set { SetValue(SelectedImageProperty, value); }
		}
		public Xamarin.Forms.Color SeparatorColor
		{
			get { return (Xamarin.Forms.Color)GetValue(SeparatorColorProperty); }
			set { SetValue(SeparatorColorProperty, value); }
		}
		/// <summary>
		/// Caller content goes into the inner ContentView rather than replacing View, so the stack
		/// and separator stay in place.
		/// </summary>
		public Xamarin.Forms.View ContentView
		{
			get { return _contentViewBase.Content; }
			set { _contentViewBase.Content = value; }
		}
		protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Transparent means no separator, so the existing BoxView is removed. Any other colour
			// creates the BoxView once and afterwards only recolours it.
			if (propertyName == "SeparatorColor")
			{
				var value = SeparatorColor;
				if (value == Xamarin.Forms.Color.Transparent)
				{
					if (_separator != null)
					{
						_baseStack.Children.Remove(_separator);
						_separator = null;
					}
				}
				else
				{
					if (_separator == null)
					{
						_separator = new Xamarin.Forms.BoxView() {
							HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
							VerticalOptions = Xamarin.Forms.LayoutOptions.End,
							HeightRequest = DeviceInfo.PixelSizeInDP,
						};
						// Index 1 places the separator right after the content view, the stack's
						// only other child.
						_baseStack.Children.Insert(1, _separator);
					}
					_separator.BackgroundColor = value;
				}
			}
		}
	}
}
