using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Units;
using IgnitionAnalyser.Controls;
using Velbebex.Automotive;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: the bar graph draws its bars (under Xvfb) to the heights of their values; the firing-order
    // selector offers the named orders and the custom dialog builds an order from the cylinder buttons.
    public class BarGraphAndFiringOrderTests
    {
        [Fact]
        public void BarGraphDrawsEachBarToTheHeightOfItsValue()
        {
            using var form = new Form { Size = new Size(500, 400) };
            var view = new BarGraphView { Dock = DockStyle.Fill, ValuesVisible = true };
            form.Controls.Add(view);
            view.AccelUnit = StaticUnits.Voltage;
            // On a 0 to 1 range the bars for 0.8 and 0.4 take 80% and 40% of the plot height, a
            // ratio of 2.
            view.AccelRangeY = new RangeD(0, 1);
            view.Data.Add(new BarGraphData(0.8, "A", Color.Red));
            view.Data.Add(new BarGraphData(0.4, "B", Color.Blue));
            form.Show();
            // DoEvents lets layout and painting happen, so the view has its docked size before it
            // is drawn.
            Application.DoEvents();

            using var bmp = new Bitmap(view.Width, view.Height);
            view.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            form.Close();

            // Counts the pixels of exactly this colour in each column and keeps the largest count,
            // which is the bar's height in pixels.
            int Column(Color colour) => Enumerable.Range(0, bmp.Width)
                .Max(x => Enumerable.Range(0, bmp.Height).Count(y => bmp.GetPixel(x, y).ToArgb() == colour.ToArgb()));
            int red = Column(Color.Red), blue = Column(Color.Blue);
            // Also keeps the ratio below from dividing by zero.
            Assert.True(blue > 20, "the bars were not drawn");
            // The band of 1.8 to 2.2 round the expected 2 allows a few pixels of edge or rounding.
            Assert.InRange(red / (double)blue, 1.8, 2.2);
        }

        [Fact]
        public void FormatValueUsesThePrefixAndThreeFigures()
        {
            Assert.Equal("12.3 mV", StaticUnits.Voltage.Create(0.012345).FormatValue());
            Assert.Equal("50%", NumericFormatter.FormatValue(StaticUnits.Percentage.Create(0.5)));
        }

        [Fact]
        public void FiringOrderSelectorOffersTheNamedOrderForTheCylinderCount()
        {
            using var selector = new SelectFiringOrder();
            // A new selector starts with four cylinders and shows this order.
            Assert.Equal("1-3-4-2", selector.Text);

            selector.CylinderCount = 6;

            // Same, not Equal: the selector hands out the shared static order itself.
            Assert.Same(FiringOrder.InlineSixCylinderOrder, selector.FiringOrder);
            Assert.Equal("1-5-3-6-2-4", selector.Text);
            Assert.Equal("1-5-4-8-7-2-6-3", FiringOrder.VEightCylinderOrder!.ToString());
            // ToArray gives zero-based cylinder indices, so "1-3-4-2" becomes {0, 2, 3, 1}.
            Assert.Equal(new[] { 0, 2, 3, 1 }, new FiringOrder(4).ToArray());
        }

        [Fact]
        public void CustomFiringOrderIsBuiltFromTheCylinderButtons()
        {
            // The true argument makes GetType throw if the type is not found, instead of returning
            // null.
            var type = typeof(SelectFiringOrder).Assembly.GetType("AltaVan1.CustomFiringOrdersForm", true);
            using var dialog = (Form)Activator.CreateInstance(type, 4, null);
            dialog.Show();
            Application.DoEvents();
            Button Button(string name) => (Button)dialog.Controls.Find(name, true).Single();

            // With 4 cylinders there is no fifth cylinder to pick.
            Assert.False(Button("btnFire5").Enabled);
            foreach (var name in new[] { "btnFire1", "btnFire4", "btnFire2", "btnFire3" })
            {
                Assert.True(Button(name).Enabled, name);
                // Each click appends its cylinder and disables its button, so no cylinder can be
                // picked twice. The click order 1, 4, 2, 3 is the order the dialog returns.
                Button(name).PerformClick();
                Assert.False(Button(name).Enabled, name);
            }

            var order = (FiringOrder)type.GetMethod("GetFiringOrder").Invoke(dialog, null);
            dialog.Close();
            Assert.Equal("1-4-2-3", order.ToString());
        }
    }
}
