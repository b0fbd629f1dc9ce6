using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Security.Tests
{
    /// <summary>Synthetic finger images for the tests: ridges inside an ellipse on a white ground.</summary>
    static class Prints
    {
        /// <summary>kind 0: whorl (rings), kind 1: arch (waves); fill: share of the image the finger covers.</summary>
        public static Bitmap Finger(int kind, int size = 256, double fill = 0.9, PixelFormat format = PixelFormat.Format24bppRgb)
        {
            var bmp = new Bitmap(size, size, PixelFormat.Format24bppRgb);
            double c = size / 2.0, r = size * fill / 2;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    double dx = x - c, dy = y - c, v = 255;
                    if (dx * dx + dy * dy < r * r)
                    {
                        double phase = kind == 0 ? Math.Sqrt(dx * dx + dy * dy) : y + 12 * Math.Sin(x / 20.0);
                        v = 128 + 110 * Math.Sin(phase * 2 * Math.PI / 9);
                    }
                    bmp.SetPixel(x, y, Color.FromArgb((int)v, (int)v, (int)v));
                }
            return format == PixelFormat.Format24bppRgb ? bmp : bmp.Clone(new Rectangle(0, 0, size, size), format);
        }

        public static Bitmap Blank(int size = 128)
        {
            var bmp = new Bitmap(size, size, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            return bmp;
        }
    }
}
