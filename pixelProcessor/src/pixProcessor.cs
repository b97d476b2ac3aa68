/*
 * Gives direct read and write access to a bitmap's pixels by locking it as 32-bit ARGB and
 * indexing the locked memory through a raw pointer. The constructor locks, setPixel and getPixel
 * use the pointer, and unlockBitmap or Dispose releases the lock before the bitmap is used
 * normally again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace pixelProcessor {
    public class pixProcessor : IDisposable {
        BitmapData bmpData;
        Bitmap bmp;
        unsafe byte* ptr;
        int bytes;
        int pixWidth;
        public unsafe pixProcessor(ref Bitmap b) {
            this.bmp = b;
            this.pixWidth = 4;
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            // Format32bppArgb makes every pixel four bytes, which matches pixWidth.
            this.bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            this.bytes = Math.Abs(bmpData.Stride) * bmp.Height;
            ptr = (byte*)bmpData.Scan0;
        }
        public unsafe void setPixel(int x, int y, int a, int r, int g, int b) {
            // Rows lie Stride bytes apart, and Stride can exceed Width*4; with Stride 400, pixel
            // (3,2) starts at byte 812. x and y must lie within the image.
            byte* row = ptr + (y * bmpData.Stride);
            int column = x * pixWidth;

            *(row + column) = (byte)b;
            *(row + column + 1) = (byte)g;
            *(row + column + 2) = (byte)r;
            *(row + column + 3) = (byte)a;

        }

        public unsafe Color getPixel(int x, int y) {
            byte* row = ptr + (y * bmpData.Stride);
            int column = x * pixWidth;

            byte b = *(row + column);
            byte g = *(row + column + 1);
            byte r = *(row + column + 2);
            byte a = *(row + column + 3);
            return Color.FromArgb(a, r, g, b);

        }
        public void Dispose() {
            this.unlockBitmap();
        }

        // Unlocks once; a Dispose after unlockBitmap finds nothing left to unlock.
        public void unlockBitmap() {
            if (this.bmpData == null) return;
            this.bmp.UnlockBits(this.bmpData);
            this.bmpData = null;
        }
    }
}
