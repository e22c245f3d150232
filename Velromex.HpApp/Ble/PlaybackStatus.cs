/*
 * Playback states: Play through Stop are 1 to 3, NA -1, Reading 0xff.
 */
namespace Velromex.Ble
{
    /// <summary>
    /// 再生状態の型
    /// </summary>
    public enum PlaybackStatus
    {
        NA      = -1,
        Play    =  1,
        Pause   =  2,
        Stop    =  3,
        Reading = 0xff
    }
}
