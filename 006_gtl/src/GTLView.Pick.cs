/*
 * Picks graph elements inside a rectangle and captures the view as a WPF image. multiPick passes
 * the aperture to the renderer manager, which fills the result list; getScreenCaptureImage draws
 * the WinForms control into a 32-bit bitmap and copies its pixels into a BitmapSource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GTL_gtl_Interfaces;

namespace gtl
{
    public partial class GTLView
    {
        private List<IPickResult> multiPick(Rect aperture, bool select)
        {
            List<IPickResult> results = new List<IPickResult>();
            // With no renderer manager the result is an empty list, never null.
            if (_wrapRendererManager != null)
            {
                _wrapRendererManager.pick(results, aperture.X, aperture.Y, aperture.Width, aperture.Height, select);
            }
            return results;
        }

        public virtual BitmapSource getScreenCaptureImage()
        {
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(System.Drawing.Point.Empty, theViewUserControl.Size);
            // Format32bppArgb keeps bytes in memory as blue, green, red, alpha, the same layout as
            // PixelFormats.Bgra32, so the pixels copy over without conversion.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bounds.Width, bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                theViewUserControl.DrawToBitmap(bitmap, bounds);
                System.Drawing.Imaging.BitmapData data = bitmap.LockBits(bounds, System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
                try
                {
                    // The buffer size is stride times height: a 400 by 300 view has a stride of
                    // 1600 bytes and a buffer of 480000 bytes; BitmapSource.Create copies it, so
                    // unlocking and disposing the bitmap afterwards leaves the image intact.
                    return BitmapSource.Create(bounds.Width, bounds.Height, 96, 96, PixelFormats.Bgra32, null, data.Scan0, data.Stride * bounds.Height, data.Stride);
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
            }
        }
    }
}
