/*
 * Shows a popup of titled explanation blocks; callers fill it through SetMessage, and the close
 * button removes the top popup from the shared popup stack.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velromex.HpApp.Views
{
	/// <summary>
	/// 操作方法ポップアップページを制御するためのクラス。
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HowToUsePopupPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		/// <summary>
		/// インスタンスを初期化する。
		/// </summary>
		public HowToUsePopupPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 表示メッセージを設定する。
		/// </summary>
		/// <param name="title">タイトル。</param>
		/// <param name="blocks">説明文ブロックのリスト。</param>
		public void SetMessage(string title, params HowToUsePopupBlock[] blocks)
		{
			this.titleLabel.Text = title;

			// Clearing first lets SetMessage be called again without stacking old blocks.
			this.messageLayout.Children.Clear();

			// The "as" cast gives null when the resource is not a Style.
			var blockTitleStyle = Application.Current.Resources["howToUsePopupBlockTitle"] as Style;
			var blockTextStyle = Application.Current.Resources["howToUsePopupBlockText"] as Style;
			foreach (var block in blocks)
			{
				// Each block adds two labels, title then description, so three blocks give six
				// children.
				this.messageLayout.Children.Add(new Label { Style = blockTitleStyle, Text = block.Title });
				this.messageLayout.Children.Add(new Label { Style = blockTextStyle, Text = block.Description });
			}
		}

		/// <summary>
		/// 閉じるボタンクリック時の処理。
		/// </summary>
		/// <param name="sender">送信元のオブジェクト。</param>
		/// <param name="e">イベント引数。</param>
		private async void CloseButton_Clicked(object sender, EventArgs e)
		{
			// Pops whichever popup is on top, with animation.
			await PopupNavigation.Instance.PopAsync(true);
		}
	}
}
