using System.Drawing;
using System.Drawing.Printing;

namespace MelnoZa.Common
{
    /// <summary>
    ///     Provides data for the PrintPage event containing displayable content for printer or preview.
    /// </summary>
    public partial class PrintPageContentEventArgs : PrintPageEventArgs
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="PrintPageContentEventArgs" /> class.
        /// </summary>        
        /// <param name="args">Remaining print page event argument information.</param>
        /// <param name="contentBounds">Virtual page bounds at page content location at 0,0.</param>
        public PrintPageContentEventArgs(PrintPageEventArgs args, Rectangle contentBounds) : this(args)
        {
            // Assigned only after the chained this(args) constructor has finished running.
            _contentBounds = contentBounds;
        }

        /// <summary>
        ///     Gets the virtual page bounds at page content location at 0,0.
        /// </summary>
        public Rectangle ContentBounds
        {
            get { return _contentBounds; }
        }

        /// <summary>
        /// Readonly and a value type, so the bounds fixed at construction never change, and
        /// ContentBounds hands each caller its own copy.
        /// </summary>
        private readonly Rectangle _contentBounds;
    }
}
