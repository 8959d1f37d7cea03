/*
 * Two IScrollable implementations that differ only in the cursor they report: NotScrollable uses
 * Cursors.Default and Scrollable uses Cursors.Hand. Each sets its cursor once in the constructor,
 * and the private setter keeps it from being changed afterwards.
 */
using System.Windows.Forms;

namespace BrivaVik.Controls
{
    public class NotScrollable : IScrollable
    {
        System.Windows.Forms.Cursor cursor;
        public NotScrollable()
        {
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }
        public Cursor Cursor
        {
            get
            {
                return cursor;
            }
            private set
            {
                cursor = value;
            }
        }
    }

    public class Scrollable : IScrollable
    {
        System.Windows.Forms.Cursor cursor;
        public Scrollable()
        {
            this.Cursor = System.Windows.Forms.Cursors.Hand;
        }
        public Cursor Cursor
        {
            get
            {
                return cursor;
            }
            private set
            {
                cursor = value;
            }
        }
    }
}
