/*
 * Bass boost levels Off through Boost3 as 0 to 3, with NA as -1.
 */
namespace Velromex.Ble
{
    /// <summary>
    /// Bass Boostステータスの定義
    /// </summary>
    public enum BassBoost
    {
        NA      = -1,
        Off     = 0x00,
        Boost1  = 0x01,
        Boost2  = 0x02,
        Boost3  = 0x03
    }
}
