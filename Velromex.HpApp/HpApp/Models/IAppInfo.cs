namespace Velromex.HpApp.Models
{
    /// <summary>
    /// アプリの情報インタフェース
    /// </summary>
    public interface IAppInfo
    {
        /// <summary>
        /// ブランドを返す
        /// </summary>
        /// <value>ブランド</value>
        AppBrand Brand { get; }

        /// <summary>
        /// バージョンを返す
        /// </summary>
        /// <value>バージョン</value>
        string Version { get; }

        /// <summary>
        /// デバイスの型番を返す
        /// </summary>
        /// <value>型番</value>
        string DeviceType { get; }
    }
}
