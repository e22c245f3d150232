/*
 * Holds one app-wide setting: how many dp one pixel spans, starting at 0.5.
 */
namespace Velromex.Forms
{
    public static class DeviceInfo
    {
        /// <summary>
        /// ピクセルサイズ
        /// 1pxは何dp相当か
        /// </summary>
        public static double PixelSizeInDP { get; set; } = 0.5;
    }
}
