using System.ComponentModel;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// ボリューム最大最小ステップサービス
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IVolumeService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        /// <summary>
        /// 最小音量 min volume
        /// </summary>
        /// <value>最小音量</value>
        int MinVolume { get; }

        /// <summary>
        /// 最大音量 max volume
        /// </summary>
        /// <value>最大音量</value>
        int MaxVolume { get; }

        /// <summary>
        /// 音量ステップ vol step
        /// </summary>
        /// <value>音量ステップ</value>
        int VolumeStep { get; }

        /// <summary>
        /// main volume←[volume_range]
        /// </summary>
        /// <value>音量範囲</value>
        (int Min, int Max, int Step) VolumeRange { get; }

        /// <summary>
        /// カレントの音量
        /// </summary>
        /// <value>音量</value>
        int Volume { get; }

        /// <summary>
        /// ミュート状態の取得
        /// </summary>
        /// <value><c>true</c>: ミュート中, <c>false</c>: 解除中</value>
        bool Mute { get; }

        /// <summary>
        /// ボリュームを設定する
        /// </summary>
        /// <param name="volume">ボリューム値</param>
        Task SetVolume(int volume);

        /// <summary>
        /// ミュートを設定する
        /// </summary>
        /// <param name="mute">ミュートにするか</param>
        Task SetMute(bool mute);
    }
}
