using System.ComponentModel;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// プレイバックサービス 0x1802BB39-72EC-47CE-87D5-275CC55CEDD0
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IPlaybackService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        //
        // プロパティ
        //

        /// <summary>
        /// 再生状態の取得
        /// </summary>
        /// <value>再生状態</value>
        PlaybackStatus PlaybackStatus { get; }

        /// <summary>
        /// 再生制御ボタンの状態の取得
        /// </summary>
        /// <value>再生制御ボタンの状態</value>
        PlaybackAvailability PlaybackAvailability { get; }

        /// <summary>
        /// 再生時間の取得
        /// </summary>
        /// <value>再生時間（単位：秒）</value>
        int PlaybackTime { get; }

        /// <summary>
        /// 総再生時間の取得
        /// </summary>
        /// <value>総再生時間（単位：秒）</value>
        int TotalTime { get; }

        /// <summary>
        /// トラック名の取得
        /// </summary>
        /// <value>トラック名</value>
        string TrackTitle { get; }

        /// <summary>
        /// アルバム名の取得
        /// </summary>
        /// <value>アルバム名</value>
        string AlbumName { get; }

        /// <summary>
        /// アーティスト名の取得
        /// </summary>
        /// <value>アーティスト名</value>
        string ArtistName { get; }

        /// <summary>
        /// トラック番号の取得
        /// </summary>
        /// <value>現在のトラック番号</value>
        int TrackNumber { get; }

        /// <summary>
        /// 総トラック数の取得
        /// </summary>
        /// <value>現在のフォルダ内の総トラック数</value>
        int TotalTracks { get; }

        /// <summary>
        /// コーデック名の取得
        /// </summary>
        /// <value>コーデック名</value>
        string Codec { get; }

        //
        // メソッド
        //

        /// <summary>
        /// 再生操作を行う
        /// </summary>
        /// <param name="op">再生操作</param>
        Task PlaybackControl(PlaybackOperation op);

        /// <summary>
        /// シーク操作を行う
        /// </summary>
        /// <param name="time">シーク時間（単位：秒）</param>
        Task TimeSeek(int time);
    }
}
