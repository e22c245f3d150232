using Xamarin.Forms;

namespace Velromex.Forms
{
    /// <summary>
    /// 区切り線非表示プロポーザル
    /// </summary>
    public class NoSeparatorEffect : RoutingEffect
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NoSeparatorEffect() : base("Velromex.Forms.NoSeparatorEffect")
        {
        }
    }
}
