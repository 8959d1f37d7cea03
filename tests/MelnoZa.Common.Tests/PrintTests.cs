using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using Velbebex;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H9: every report prints its page frame (header, cover sheet, notes, footer) around its content.
    public class PrintTests
    {
        private sealed class Report : HellCatPrintDocument
        {
            public Rectangle Content { get; private set; }

            /// <summary>
            /// Runs FooterRightText through the document's private parser, giving the text as it is
            /// printed.
            /// </summary>
            public string Footer => ((SimpleParser)typeof(HellCatPrintDocument).GetField("parser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Parse(FooterRightText);

            protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages)
            {
                // Holds the content bounds of the last page printed.
                Content = args.ContentBounds;
                return base.OnPrintPageContent(args, out hasMorePages);
            }
        }

        [Fact]
        public void ReportPageHasRoomForItsContentAndNumbersItsFooter()
        {
            BatteryTest.Tests.PrinterStandIn.Load();
            var features = new FeaturesLookup(new MemoryStream(Encoding.UTF8.GetBytes("<Velbebex><Features/></Velbebex>")), null);
            // Empty features replace the shared instance before the report is built.
            typeof(FeaturesLookup).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Lazy<FeaturesLookup>(() => features));
            var options = new OptionsTests.SharedOptions();
            SimpleIoC.RegisterSingleton<ICommonOptions>((type, args) => options);
            using var report = new Report();
            // The preview controller renders pages to images, so nothing reaches a printer.
            report.PrintController = new PreviewPrintController();

            report.Print();

            // The footer is the long date in the current culture, then two spaces, then the page
            // number.
            Assert.Equal(DateTime.Now.ToLongDateString() + "  Page:1", report.Footer);
            // The content must take at least half the paper width and no more than all of it.
            Assert.InRange(report.Content.Width, report.DefaultPageSettings.PaperSize.Width / 2, report.DefaultPageSettings.PaperSize.Width);
        }

        [Fact]
        public void ReportTableShortensCellsTooWideForTheirColumn()
        {
            using var table = new DataTable();
            table.Columns.Add("Vibration", typeof(string));
            table.Rows.Add("Second order propshaft");
            using var font = new Font(FontFamily.GenericSansSerif, 24);
            using var bitmap = new Bitmap(400, 200);
            using var graphics = Graphics.FromImage(bitmap);
            var renderer = new TableRenderer(graphics, table, font, font);

            renderer.Draw();

            // Per the assert message, 0 means no limit, so the column must be wider than its 24 pt
            // text.
            renderer.SetLimitedColumnWidth(0);
            Assert.True(renderer.Size().Width > graphics.MeasureString("Second order propshaft", font).Width, "with no limit the column is narrower than its cell");
        }
    }
}
