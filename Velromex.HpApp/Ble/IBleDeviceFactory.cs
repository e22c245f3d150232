using Plugin.BLE.Abstractions.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace Velromex.Ble
{
    /// <summary>
    /// BLEデバイスの生成インターフェース
    /// </summary>
    public interface IBleDeviceFactory
    {
        /// <summary>
        /// BDアドレスが登録済みデバイスか
        /// </summary>
        /// <param name="bdAddress">確認するBDアドレス</param>
        /// <returns>true: 登録済み, false: 未登録</returns>
        bool IsKnownBdAddress(byte[] bdAddress);

        /// <summary>
        /// デバイスを生成し、そのインタフェースを返す
        /// </summary>
        /// <param name="productInfo">製品情報</param>
        /// <param name="peripheral">インスタンス生成するデバイス</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>生成したデバイス</returns>
        Task<IBleDevice> Create(AdvertiseProductInfo productInfo, IDevice peripheral, CancellationToken cancellationToken);
    }
}
