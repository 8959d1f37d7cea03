/*
 * Draws the WinForms SignalView and the SimpleControls label and layouts, then checks pixels of
 * the channel colour or the positions of controls. DrawSine hosts a view on a shown form, pumps
 * messages once and copies the view into a bitmap. CountPixels then counts exact colour matches in
 * that bitmap. The layout tests need only a Graphics made from a bitmap to build a RootControl,
 * and compare locations against the labels' preferred sizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using SimpleControls;
using Xunit;

namespace BrivaVik.Tests
{
    // Job L5: the plot controls draw a signal (run under Xvfb).
    public class ControlTests
    {
        public ControlTests() => Ipp.Register();

        /// <summary>
        /// Compares whole ARGB values, so anti-aliased pixels of near shades are not counted.
        /// </summary>
        private static int CountPixels(Bitmap bmp, Color color)
        {
            int n = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        n++;
            return n;
        }

        /// <summary>
        /// Draws a sine of <paramref name="length"/> samples, 1 ms apart, as the red channel of a signal view on a form,
        /// with the view auto-scaled and then set up by <paramref name="setUp"/>.
        /// </summary>
        private static Bitmap DrawSine(int length, double samplesPerRadian, Action<SignalView> setUp)
        {
            // Sample i is sin(i / samplesPerRadian). At 20 samples per radian a period is about
            // 126 samples, so 500 samples hold nearly four periods.
            var data = new float[length];
            for (int i = 0; i < data.Length; i++)
                data[i] = (float)Math.Sin(i / samplesPerRadian);
            // At 0.001 s per sample, 5000 samples span 5 s.
            var signal = new SignalF(data.Length, 0.001, data) { UnitX = StaticUnits.Time, UnitY = StaticUnits.Voltage };

            using var form = new Form { Size = new Size(500, 400) };
            var view = new SignalView { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            // The axis must exist before the channel is pointed at index 0.
            view.AxesY.Add(visible: true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
            view.ChannelCount = 1;
            view.Channel[0].Signal = signal;
            view.Channel[0].Visible = true;
            view.Channel[0].AxisYIndex = 0;
            view.Channel[0].Pen.Color = Color.Red;
            // Set before setUp, so setUp can still replace the range.
            view.AutoScale = true;
            setUp(view);
            // Showing the form and pumping messages lets Dock.Fill give the view its real size
            // before that size is read for the bitmap.
            form.Show();
            Application.DoEvents();

            var bmp = new Bitmap(view.Width, view.Height);
            view.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            form.Close();
            return bmp;
        }

        [Fact]
        public void SignalViewDrawsItsChannel()
        {
            using var bmp = DrawSine(500, 20.0, view => { });

            Assert.True(CountPixels(bmp, Color.Red) > 100, "the channel's signal was not drawn");
        }

        [Fact]
        public void FastDrawingDrawsASignalThatStartsMidViewWhereItStarts()
        {
            using var bmp = DrawSine(5000, 200.0, view =>
            {
                view.Channel[0].DrawingMethod = DrawingMethods.Fast;
                view.RangeX = new RangeD(-5.0, 5.0);                           // the signal (0 to 5 s) fills the right half
            });
            // Takes the right half less a 20-pixel margin at each side, from W / 2 + 20 to W − 20,
            // so lines near the centre or the frame do not count.
            using var rightHalf = bmp.Clone(new Rectangle(bmp.Width / 2 + 20, 0, bmp.Width / 2 - 40, bmp.Height), bmp.PixelFormat);

            Assert.True(CountPixels(rightHalf, Color.Red) > 100, "the signal was not drawn where it starts");
        }

        [Fact]
        public void AChannelGivenAnAxisPlotsAgainstItsRange()
        {
            using var view = new SignalView();
            view.AxesY.Add(LeftRightAlignment.Left, Color.Blue);
            view.AxesY.Add(LeftRightAlignment.Right, Color.Green);
            view.ChannelCount = 1;
            var channel = (SignalViewChannel)view.Channel[0];

            // The range is set after the axis is assigned. The channel must report it, so it has
            // to read the range through the axis.
            channel.AxisY = view.AxesY[1];
            view.AxesY[1].RangeY.Set(-5.0, 5.0);

            Assert.Equal(-5.0, channel.RangeY.Low);
            Assert.Equal(5.0, channel.RangeY.High);
        }

        [Fact]
        public void SimpleControlsLayOutAndDrawALabel()
        {
            using var bmp = new Bitmap(200, 60);
            using var g = Graphics.FromImage(bmp);
            g.Clear(Color.White);
            var root = new RootControl(g, new Rectangle(0, 0, 200, 60));
            var label = new SimpleLabel(root, "Engine speed", new Font(FontFamily.GenericSansSerif, 14), new Rectangle(0, 0, 200, 60));

            // Paint draws through g into bmp.
            root.Paint();

            Assert.Same(root, label.Parent);
            Assert.Contains(label, root.Controls);
            // Fewer than all 12,000 pixels still white means something was drawn.
            Assert.True(CountPixels(bmp, Color.White) < 200 * 60, "the label was not drawn");
        }

        [Theory]
        [InlineData("Header")]                                                 // a name, as the print documents pass
        [InlineData("")]
        [InlineData("*")]                                                      // one division for three controls
        public void DividingLayoutPlacesEveryControlSideBySide(string layoutString)
        {
            using var bmp = new Bitmap(300, 40);
            using var g = Graphics.FromImage(bmp);
            var root = new RootControl(g, new Rectangle(0, 0, 300, 40));
            var labels = new[] { new SimpleLabel("Left"), new SimpleLabel("Centre"), new SimpleLabel("Right") };
            // Passing root to the constructor attaches the layout, so the object itself is not
            // kept.
            _ = new DividingLayout(root, Orientation.Horizontal, layoutString, labels) { Size = root.Size };

            root.Layout();

            // Each label starts at the sum of the preferred widths before it; for example, the
            // third starts at width(Left) + width(Centre).
            Assert.Equal(0, labels[0].Location.X);
            Assert.Equal(labels[0].PreferredWidth, labels[1].Location.X);
            Assert.Equal(labels[0].PreferredWidth + labels[1].PreferredWidth, labels[2].Location.X);
        }

        [Fact]
        public void DividingLayoutByNameGivesTheSpaceLeftOverToItsEmptyAndUnsizedDivisions()
        {
            using var bmp = new Bitmap(200, 300);
            using var g = Graphics.FromImage(bmp);
            var root = new RootControl(g, new Rectangle(0, 0, 200, 300));
            SimpleLabel heading = new SimpleLabel("Heading"), signature = new SimpleLabel("Signature"), footer = new SimpleLabel("Footer");
            // The null division has no size of its own. Signature follows it in the Content
            // layout.
            var content = new DividingLayout(Orientation.Vertical, "Content", null, signature);   // as the page frame of the reports
            _ = new DividingLayout(root, Orientation.Vertical, "Page", heading, content, footer) { Size = root.Size };

            root.Layout();

            // Content starts right below the heading.
            Assert.Equal(heading.PreferredHeight, content.Location.Y);
            Assert.Equal(300 - footer.PreferredHeight, footer.Location.Y);
            // The signature's bottom edge, mapped to root coordinates, meets the top of the
            // footer. So the empty division took all the leftover height and pushed the signature
            // down.
            Assert.Equal(footer.Location.Y, signature.PointToRoot(new Point(0, signature.Size.Height)).Y);
        }
    }
}
