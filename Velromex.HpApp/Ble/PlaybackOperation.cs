/*
 * Playback commands numbered 1 to 4, with Next at 6.
 */
namespace Velromex.Ble
{
    /// <summary>
    /// 再生操作の型
    /// </summary>
    public enum PlaybackOperation
    {
        Play    = 1,
        Pause   = 2,
        Stop    = 3,
        Prev    = 4,
        Next    = 6
    }
}
