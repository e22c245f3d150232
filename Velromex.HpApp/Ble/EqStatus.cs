/*
 * EQ presets Off through Vocal take values 0 to 6, while NA is -1, outside that range.
 */
namespace Velromex.Ble
{
    /// <summary>
    /// EQステータスの定義
    /// </summary>
    public enum EqStatus
    {
        NA      = -1,
        Off     = 0x00,
        Flat    = 0x01,
        Pop     = 0x02,
        Rock    = 0x03,
        Jazz    = 0x04,
        Dance   = 0x05,
        Vocal   = 0x06
    }
}
