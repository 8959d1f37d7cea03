// Stand-in for the GarraRio back end's graph renderer, which is not part of this source. It draws what the
// presentation layer shows in its graphs: a background with the division grid and, for a graph of a scope
// machine, each captured buffer as a trace (its bytes as samples, 0 at the bottom, 255 at the top).
using System;

using Velbebex.Common.Types.Drawing.Interfaces;

namespace PPS
{
    /// <summary>An image of 32-bit BGRA pixels drawn by the renderer.</summary>
    public sealed class RasterImage : IImage
    {
        private readonly byte[] pixels;

        public RasterImage(int width, int height)
        {
            Width = Math.Max(1, width);
            Height = Math.Max(1, height);
            pixels = new byte[Width * Height * 4];
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] GetPixelData() => pixels;

        public void Fill(uint argb)
        {
            for (var i = 0; i < pixels.Length; i += 4)
                Put(i, argb);
        }

        public void SetPixel(int x, int y, uint argb)
        {
            if (x >= 0 && y >= 0 && x < Width && y < Height)
                Put((y * Width + x) * 4, argb);
        }

        public void Dispose()
        {
        }

        private void Put(int offset, uint argb)
        {
            pixels[offset] = (byte)argb;
            pixels[offset + 1] = (byte)(argb >> 8);
            pixels[offset + 2] = (byte)(argb >> 16);
            pixels[offset + 3] = (byte)(argb >> 24);
        }
    }

    /// <summary>Draws graphs.</summary>
    public static class Renderer
    {
        private const uint Background = 0xFFFFFFFF;
        private const uint GridColour = 0xFFD8D8D8;
        private static readonly uint[] TraceColours = { 0xFF1F77B4, 0xFFD62728, 0xFF2CA02C, 0xFFE39B00, 0xFF9467BD, 0xFF8C564B, 0xFFE377C2, 0xFF7F7F7F };

        /// <summary>A blank graph of the size: background and the 10 x 8 division grid.</summary>
        public static RasterImage RenderGrid(int width, int height)
        {
            var image = new RasterImage(width, height);
            image.Fill(Background);
            for (var i = 0; i <= 10; i++)
                for (var y = 0; y < image.Height; y++)
                    image.SetPixel(Math.Min(image.Width - 1, i * (image.Width - 1) / 10), y, GridColour);
            for (var j = 0; j <= 8; j++)
                for (var x = 0; x < image.Width; x++)
                    image.SetPixel(x, Math.Min(image.Height - 1, j * (image.Height - 1) / 8), GridColour);
            return image;
        }

        /// <summary>
        ///     The machine's buffers as traces over the grid, zoomed in <paramref name="zoomX" /> times about the
        ///     middle of the buffer and <paramref name="zoomY" /> times about the middle of the graph.
        /// </summary>
        public static IImage RenderMachine(Application application, int width, int height, double zoomX = 1.0, double zoomY = 1.0)
        {
            var image = RenderGrid(width, height);
            if (application?.CurrentMachine is not ScopeMachine machine)
                return image;

            for (var b = 0; b < machine.Buffers.Length; b++)
            {
                var samples = machine.Buffers[b];
                if (samples.Length == 0)
                    continue;

                var colour = TraceColours[b % TraceColours.Length];
                var shown = samples.Length / zoomX;
                var first = (samples.Length - shown) / 2;
                int? lastY = null;
                for (var x = 0; x < image.Width; x++)
                {
                    var sample = samples[Math.Min(samples.Length - 1, (int)(first + x * shown / image.Width))];
                    var y = (int)Math.Max(-1, Math.Min(image.Height, Math.Round((image.Height - 1) / 2.0 - (sample - 127.5) * zoomY * (image.Height - 1) / 255)));
                    var from = Math.Min(lastY ?? y, y);
                    var to = Math.Max(lastY ?? y, y);
                    for (var yy = from; yy <= to; yy++)
                        image.SetPixel(x, yy, colour);
                    lastY = y;
                }
            }

            return image;
        }
    }
}

namespace PPS
{
    using System.Globalization;
    using System.Linq;

    /// <summary>The measurements the back end works out from a buffer of the current machine (its bytes as samples).</summary>
    public static class Measurements
    {
        public static readonly string[] Names = { "Maximum", "Minimum", "Peak to peak", "Mean", "RMS" };

        /// <summary>The measurement <paramref name="name" /> of buffer <paramref name="buffer" />, or "---" without data.</summary>
        public static string Measure(Application application, int buffer, string name)
        {
            if (application?.CurrentMachine is not ScopeMachine machine || buffer < 0 || buffer >= machine.Buffers.Length || machine.Buffers[buffer].Length == 0)
                return "---";

            var samples = machine.Buffers[buffer];
            double value = name switch
            {
                "Maximum" => samples.Max(),
                "Minimum" => samples.Min(),
                "Peak to peak" => samples.Max() - samples.Min(),
                "Mean" => samples.Average(b => (double)b),
                "RMS" => Math.Sqrt(samples.Average(b => (double)b * b)),
                _ => double.NaN
            };
            return double.IsNaN(value) ? "---" : value.ToString("0.##", CultureInfo.CurrentCulture);
        }
    }
}
