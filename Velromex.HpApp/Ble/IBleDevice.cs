using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// 周辺機器サービス
    /// </summary>
    public interface IBleDevice
    {
        /// <summary>
        /// 周辺機器にアタッチする
        /// </summary>
        /// <param name="productInfo">製品情報</param>
        /// <param name="device">BLE接続プラグイン</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>Task</returns>
        Task Attach(AdvertiseProductInfo productInfo, IDevice device, CancellationToken cancellationToken);

        /// <summary>
        /// 周辺機器をディタッチする
        /// </summary>
        /// <returns>Task</returns>
        Task Detach();

        /// <summary>
        /// BLEデバイス情報を更新する
        /// </summary>
        /// <returns>Task</returns>
        Task Sync();

        /// <summary>
        /// 特定のサービスを返す
        /// </summary>
        /// <typeparam name="T">サービス</typeparam>
        /// <returns>サービス</returns>
        T GetService<T> ()
            where T: class, IBleService;

        /// <summary>
        /// 特定のサービスを返す
        /// </summary>
        /// <typeparam name="T">サービス</typeparam>
        /// <param name="ret">サービス</param>
        /// <returns>サービスを取得できたか</returns>
        bool GetService<T> (out T ret)
            where T: class, IBleService;

        /// <summary>
        /// Bluetooth Device ID を返す
        /// </summary>
        /// <value>ID値</value>
        Guid Id { get; }
    }
}
