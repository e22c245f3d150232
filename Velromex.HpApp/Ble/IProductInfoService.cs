using System.ComponentModel;

namespace Velromex.Ble
{
    /// <summary>
    /// プロダクト情報サービス 0x07DA1912-A15D-4310-8082-56037DF79F87
    /// </summary>
#pragma warning disable CA1716 // Identifiers should not match keywords
    public interface IProductInfoService : IBleService, INotifyPropertyChanged
#pragma warning restore CA1716 // Identifiers should not match keywords
    {
        /// <summary>
        /// ブランド名
        /// </summary>
        string BrandName { get; }

        /// <summary>
        /// インクリメントのみのファームウェア管理番号
        /// </summary>
        int UpdateNumber { get; }
    }
}
