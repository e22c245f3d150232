using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// セル選択色プロポーザル
    /// </summary>
    public class SelectedCellColorEffect : RoutingEffect
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SelectedCellColorEffect() : base("Velromex.Forms.SelectedCellColorEffect")
        {
        }
    }
}
