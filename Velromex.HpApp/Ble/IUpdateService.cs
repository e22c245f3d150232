using System.ComponentModel;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// アップデートサービス 0x9E0EBEB8-FCC4-41DD-8C2F-B28AEA53C6A8
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IUpdateService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        //
        // プロパティ:
        //

        /// <summary>
        /// アップデートで利用可能かどうか
        /// </summary>
        /// <value><c>true</c>: 利用可能, <c>false</c>: 利用不可</value>
        bool UpdateAvailable { get; }

        /// <summary>
        /// アップデート処理のステータス
        /// </summary>
        /// <value>アップデート処理のステータス</value>
        UpdateStatus UpdateStatus { get; }

        /// <summary>
        /// アップデート進捗値
        /// </summary>
        /// <value>アップデート処理の進行度</value>
        int UpdateProgress { get; }

        //
        // メソッド:
        //

        /// <summary>
        /// ファームウェア転送リクエスト
        /// </summary>
        /// <param name="op">開始・再開・一時停止のいずれか</param>
        Task UpdateRequest(UpdateOperation op);
    }
}
