namespace Velromex.Ble
{
    /// <summary>
    /// BLEデバイスが持つサービスの共通インタフェース
    /// </summary>
    public interface IBleService
    {
    }
}
