using Velromex.Ble;
using System;
using System.Threading.Tasks;

namespace Velromex.HpApp.Models
{
    /// <summary>
    /// アプリケーション・インタフェース
    /// </summary>
    public interface IHpApp
    {
        /// <summary>
        /// BT A2DPから接続が可能か
        /// </summary>
        /// <value><c>true</c>: 接続可能, <c>false</c>: 接続不可</value>
        bool CanBluetoothConnect { get; }

        /// <summary>
        /// アプリ全体の状態を返す
        /// </summary>
        /// <value>アプリ状態</value>
        AppStatus Status { get; }

        /// <summary>
        /// デバイスとの接続状態を返す
        /// </summary>
        /// <value>デバイス接続状態</value>
        ConnectStatus ConnectStatus { get; }

        /// <summary>
        /// ヘッドホンとの接続インタフェース
        /// </summary>
        /// <value>ヘッドホン</value>
        IBleDevice BleDevice { get; }

        /// <summary>
        /// ヘッドホンの製品基本情報を返す
        /// </summary>
        /// <value>ヘッドホン製品基本情報</value>
        HpProductInfo ProductInfo { get; }

        /// <summary>
        /// アプリ状態の変更時のイベント
        /// </summary>
        event EventHandler AppStatusChanged;

        /// <summary>
        /// デバイス状態の変更時のイベント
        /// </summary>
        event EventHandler ConnectStatusChanged;

        /// <summary>
        /// アプリの動作再開
        /// </summary>
        /// <returns>Task</returns>
        Task Resume();

        /// <summary>
        /// アプリの動作停止
        /// </summary>
        /// <returns>Task</returns>
        Task Sleep();

        /// <summary>
        /// BLE関係プロパティを初期化
        /// </summary>
        /// <returns>Task</returns>
        Task Reset();

        /// <summary>
        /// アプリケーション動作に必要な各種権限を要求する
        /// </summary>
        /// <returns>Task</returns>
        Task RequestPermission();

        // 指定したBLEデバイスに接続を行う
        void ConnectDevice(bool pairedDevice);

        // 切断されたデバイスに再接続を行う
        void RetryConnect();

        // デバイスとの切断を行う
        Task Disconnect(bool withA2dp);

        // 接続シーケンスを中止する
        Task CancelConnect();

        // デバイスとの切断時のイベント
        event EventHandler Disconnected;
    }
}
