/*
 * Declares the GDI calls for copying pixels into an off-screen bitmap. The usual order is:
 * CreateDC or an existing DC as the source, CreateCompatibleDC, CreateCompatibleBitmap,
 * SelectObject to put the bitmap into the memory DC, then BitBlt. Afterwards, select the previous
 * object back and release everything with DeleteObject and DeleteDC.
 */
using System.Runtime.InteropServices;

namespace Yaulw.Win32
{
    public static class Gdi32
    {
        [DllImport("gdi32.dll")]
        public static extern bool BitBlt(System.IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, System.IntPtr hdcSource, int xSrc, int ySrc, int RasterOp);
        [DllImport("gdi32.dll")]
        public static extern System.IntPtr CreateCompatibleBitmap(System.IntPtr hdc, int nWidth, int nHeight);
        [DllImport("gdi32.dll")]
        public static extern System.IntPtr CreateCompatibleDC(System.IntPtr hdc);
        /// <summary>
        /// Only the driver name is marshaled as a string; the other three parameters are IntPtr, so
        /// callers pass IntPtr.Zero for them.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern System.IntPtr CreateDC(string lpszDriver, System.IntPtr passNULL, System.IntPtr passNULL2, System.IntPtr passNULL3);

        [DllImport("gdi32.dll")]
        public static extern System.IntPtr DeleteDC(System.IntPtr hDc);
        [DllImport("gdi32.dll")]
        public static extern System.IntPtr DeleteObject(System.IntPtr hDc);
        [DllImport("gdi32.dll")]
        public static extern System.IntPtr SelectObject(System.IntPtr hdc, System.IntPtr bmp);
    }
}
