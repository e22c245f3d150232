/*
 * Loads the App's XAML at runtime and supplies three cell templates for lists. On every call, each
 * nested template's LoadDataTemplate builds a new cell, gives it its own name scope, and binds one
 * or two of the cell's bindable properties to same-named paths on whatever item becomes the cell's
 * binding context. The templates differ only in the cell type and the paths they bind: the header
 * and single-selection cells bind Text, while the title-and-text cell binds Title and then Text.
 */
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp
{
	partial class App
	{
		private void __InitComponentRuntime()
		{
			// Parses the XAML resource associated with the App type and applies it to this
			// instance.
			this.LoadFromXaml(typeof(App));
		}

		private sealed class HeaderCellTemplate
		{
			public HeaderCellTemplate()
			{
			}

			internal object LoadDataTemplate()
			{
				var bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
				var headerCell = new global::Velromex.HpApp.Cells.HeaderCell();
				var nameScope = new global::Xamarin.Forms.Internals.NameScope();
				// A name scope per cell keeps names registered in one cell apart from those of
				// other cells created by the same template.
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(headerCell, nameScope);
				bindingExtension2.Path = "Text";
				// With no service provider passed, the extension yields a plain binding on the
				// given path, resolved later against the cell's BindingContext.
				var b = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension2).ProvideValue(null);
				headerCell.SetBinding(global::Velromex.HpApp.Cells.HeaderCell.TextProperty, b);
				return headerCell;
			}

			public object[] parentValues;

			public global::Velromex.HpApp.App root;
		}

		private sealed class TitleAndTextCellTemplate
		{
			public TitleAndTextCellTemplate()
			{
			}

			internal object LoadDataTemplate()
			{
				var bindingExtension1 = new global::Xamarin.Forms.Xaml.BindingExtension();
				var bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
				var titleAndTextCell = new global::Velromex.HpApp.Cells.TitleAndTextCell();
				var nameScope1 = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(titleAndTextCell, nameScope1);
				bindingExtension1.Path = "Title";
				var b1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension1).ProvideValue(null);
				titleAndTextCell.SetBinding(global::Velromex.HpApp.Cells.TitleAndTextCell.TitleProperty, b1);
				bindingExtension2.Path = "Text";
				var b2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension2).ProvideValue(null);
				titleAndTextCell.SetBinding(global::Velromex.HpApp.Cells.TitleAndTextCell.TextProperty, b2);
				return titleAndTextCell;
			}

			public object[] parentValues;

			public global::Velromex.HpApp.App root;
		}

		private sealed class SingleSelectionCellTemplate
		{
			public SingleSelectionCellTemplate()
			{
			}

			internal object LoadDataTemplate()
			{
				var bindingExtension2 = new global::Xamarin.Forms.Xaml.BindingExtension();
				var singleSelectionCell = new global::Velromex.HpApp.Cells.SingleSelectionCell();
				var nameScope = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope(singleSelectionCell, nameScope);
				bindingExtension2.Path = "Text";
				var b = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension2).ProvideValue(null);
				singleSelectionCell.SetBinding(global::Velromex.HpApp.Cells.SingleSelectionCell.TextProperty, b);
				return singleSelectionCell;
			}

			public object[] parentValues;

			public global::Velromex.HpApp.App root;
		}
	}
}
