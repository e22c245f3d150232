using System.ComponentModel;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// HPコントロールサービス 0xd7e8f826-8f88-4e8c-9a6b-40c9cc2f9d80
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IHpControlService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        /// <summary>
        /// ANCステータスの取得、コールバックの登録
        /// </summary>
        /// <value>ANCステータス</value>
        AncStatus AncStatus { get; }

        /// <summary>
        /// EQステータスの取得、コールバックの登録
        /// </summary>
        /// <value>EQステータス</value>
        EqStatus EqStatus { get; }

        /// <summary>
        /// Bass Boostステータスの取得、コールバックの登録
        /// </summary>
        /// <value>Bass Boostステータス</value>
        BassBoost BassBoost { get; }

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
        /// アップデート処理の進行度（0-100）
        /// </summary>
        /// <value>アップデート処理の進行度</value>
        int UpdateProgress { get; }

        /// <summary>
        /// ANCステータスを設定する
        /// </summary>
        /// <param name="status">ANCステータス</param>
        Task SetAnc(AncStatus status);

        /// <summary>
        /// EQを設定する
        /// </summary>
        /// <param name="eq">EQ</param>
        Task SetEq (EqStatus eq);

        /// <summary>
        /// Bass Boostステータスを設定する
        /// </summary>
        /// <param name="bassBoost">Bass Boostステータス</param>
        Task SetBassBoost (BassBoost bassBoost);
    }
}
