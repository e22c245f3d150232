using Xamarin.Forms;

namespace Velromex.HpApp.ViewModels
{
    /// <summary>
    /// アイテムの見出し。
    /// </summary>
    public class HeaderItem
    {
        /// <summary>
        /// テキストの内容。
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// テキスト。
    /// </summary>
    public class TextItem : BindableObject
    {
        /// <summary>
        /// テキストの内容。
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// タイトルとテキスト。
    /// </summary>
    public class TitleAndTextItem : BindableObject
    {
        /// <summary>
        /// テキストのタイトル。
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// テキストの内容。
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// メニュー画面の内容のテンプレートを切り替えるクラス。
    /// </summary>
    public class MenuDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 見出しのテンプレート。
        /// </summary>
        public DataTemplate HeaderTemplate { get; set; }
        /// <summary>
        /// タイトルとテキストのテンプレート。
        /// </summary>
        public DataTemplate TitleAndTextTemplate { get; set; }
        /// <summary>
        /// 選択リストのテンプレート。
        /// </summary>
        public DataTemplate SelectionTemplate { get; set; }

        /// <summary>
        /// テンプレート選択処理。
        /// </summary>
        /// <param name="item">アイテム。</param>
        /// <param name="container">表示先。</param>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only HeaderItem and TitleAndTextItem are matched by type. Every other item, null
            // included, gets SelectionTemplate.
            if (item is HeaderItem)
            {
                return HeaderTemplate;
            }
            if (item is TitleAndTextItem)
            {
                return TitleAndTextTemplate;
            }
            // TextItem has no branch of its own and falls through to this template.
            return SelectionTemplate;
        }
    }
}
