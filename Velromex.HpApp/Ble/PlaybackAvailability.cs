/*
 * Bit flags for the playback controls that can be used, combined with bitwise OR; TimeSeek takes
 * bit 7 (128).
 */
using System;

namespace Velromex.Ble
{
    /// <summary>
    /// 再生操作の可否状態の型
    /// </summary>
    [Flags]
    public enum PlaybackAvailability
    {
        None        = 0,
        Play        = 1,
        Pause       = 2,
        Stop        = 4,
        Prev        = 8,
        Next        = 16,
        TimeSeek    = 128
    }
}
