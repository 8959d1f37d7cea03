using System.Drawing.Printing;

namespace MelnoZa.Common
{
    public partial class PrintPageContentEventArgs
    {
        /// <summary>Copies the page's graphics, bounds and settings from <paramref name="args"/>.</summary>
        private PrintPageContentEventArgs(PrintPageEventArgs args)
            : base(args.Graphics, args.MarginBounds, args.PageBounds, args.PageSettings)
        {
        }
    }
}
