using System.Threading.Tasks;

namespace Velromex.HpApp.Models
{
    /// <summary>
    /// アプリ操作のためのサービスインタフェースを定義
    /// </summary>
    public interface IAppService
    {
        /// <summary>
        /// 設定画面を開く
        /// </summary>
        /// <param name="type">設定のページ</param>
        void OpenSettings(SettingsPage type);

        /// <summary>
        /// 他アプリを開く
        /// </summary>
        /// <param name="app">開くアプリ</param>
        /// <returns>Task</returns>
        Task OpenApp(ExternalApp app);

        /// <summary>
        /// 権限状態を確認する
        /// </summary>
        /// <returns>権限状態</returns>
        Task<bool> CheckPermission();

        /// <summary>
        /// 権限状態を要求する
        /// </summary>
        /// <returns>権限状態</returns>
        Task<bool> RequestPermission();
    }
}
