// Stand-in for Accord.Imaging.Filters (the Accord.Imaging package is not served here).
// Only the two filters the program calls: a separable Gaussian blur and an unsharp-mask sharpen,
// both applied in place to a System.Drawing.Bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Accord.Imaging.Filters
{
    public class GaussianBlur
    {
        private readonly double sigma;

        public GaussianBlur(double sigma)
        {
            // Sigma is only clamped from below here. Accord's GaussianBlur also caps sigma at 5.0
            // and takes its kernel size as a separate setting (default 5), whereas this stub
            // derives the kernel width from sigma as 2 × ceil(3σ) + 1.
            this.sigma = Math.Max(0.5, sigma);
        }

        public void ApplyInPlace(Bitmap image)
        {
            // original - (original - blurred) is the blurred image.
            GaussianKernel.Apply(image, sigma, -1.0);
        }
    }

    public class GaussianSharpen
    {
        private readonly double sigma;

        public GaussianSharpen(double sigma)
        {
            // As with the blur, only the lower bound of 0.5 is enforced here, unlike Accord's
            // sigma range of 0.5 to 5.0, and the kernel size follows from sigma rather than from a
            // size setting.
            this.sigma = Math.Max(0.5, sigma);
        }

        public void ApplyInPlace(Bitmap image)
        {
            // Unsharp mask: original + (original - blurred).
            GaussianKernel.Apply(image, sigma, 1.0);
        }
    }

    internal static class GaussianKernel
    {
        /// <summary>Each channel becomes original + amount × (original − blurred).</summary>
        internal static void Apply(Bitmap image, double sigma, double sharpenAmount)
        {
            int width = image.Width;
            int height = image.Height;
            Rectangle rect = new Rectangle(0, 0, width, height);
            BitmapData data = image.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int stride = data.Stride;
                byte[] pixels = new byte[stride * height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);

                int radius = (int)Math.Ceiling(sigma * 3.0);
                double[] kernel = new double[radius * 2 + 1];
                double sum = 0.0;
                for (int i = -radius; i <= radius; i++)
                {
                    kernel[i + radius] = Math.Exp(-(i * i) / (2.0 * sigma * sigma));
                    sum += kernel[i + radius];
                }
                for (int i = 0; i < kernel.Length; i++)
                {
                    kernel[i] /= sum;
                }

                double[] horizontal = new double[width * height * 3];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            double value = 0.0;
                            for (int k = -radius; k <= radius; k++)
                            {
                                int sx = Math.Min(width - 1, Math.Max(0, x + k));
                                value += kernel[k + radius] * pixels[y * stride + sx * 4 + c];
                            }
                            horizontal[(y * width + x) * 3 + c] = value;
                        }
                    }
                }

                byte[] result = (byte[])pixels.Clone();
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            double blurred = 0.0;
                            for (int k = -radius; k <= radius; k++)
                            {
                                int sy = Math.Min(height - 1, Math.Max(0, y + k));
                                blurred += kernel[k + radius] * horizontal[(sy * width + x) * 3 + c];
                            }
                            double original = pixels[y * stride + x * 4 + c];
                            double value = original + sharpenAmount * (original - blurred);
                            result[y * stride + x * 4 + c] = (byte)Math.Min(255.0, Math.Max(0.0, Math.Round(value)));
                        }
                    }
                }
                Marshal.Copy(result, 0, data.Scan0, result.Length);
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
