/*
 * Renders byte, float and double arrays as delimited text for display, writing elements in order
 * between an opening token and a closing token. Two shapes repeat for every element type. One
 * prints a prefix of at most maxCount elements and can add a "..." marker when more remain. The
 * other prints a window that begins at a start index. Each shape has a char-token form and a
 * string-token form, which differ only in the Append overload used. Every method builds its own
 * StringBuilder and shares no state, so calls are independent, and because they are virtual any of
 * them can be overridden in a subclass of ArrayToolsImpl.
 */
namespace BrivaVik
{
    using System;
    using System.Text;

    public static partial class ArrayTools
    {
        public partial class ArrayToolsImpl
        {
            /// <summary>
            /// Writes tokStart, then up to maxCount leading bytes separated by tokDel, then tokEnd.
            /// For {1,2,3,4,5} with maxCount 3, showDots false, tokens '[' ',' ']' and a null
            /// format, the result is "[1,2,3]". An empty array yields only the two tokens, "[]",
            /// and a null array throws when its Length is read.
            /// </summary>
            public virtual string ToString(byte[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    // Clamping to the length keeps the loop inside the array when maxCount is
                    // larger than it, so maxCount 10 on five bytes prints all five.
                    int num2 = Math.Min(a.Length, maxCount);
                    // A non-null format goes to Byte.ToString, so "X2" turns 10 into "0A". A null
                    // format uses the builder's own numeric Append instead. Both paths follow the
                    // current culture.
                    if (format != null)
                    {
                        // The first element is written before the loop so that tokDel appears only
                        // between elements, never before the first or after the last.
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    // The marker is added only when elements were left out and the caller asked
                    // for it. When maxCount covers the whole array, only tokEnd follows the last
                    // printed value.
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// Gives the same output as the char overload, but the tokens are strings, which allows
            /// multi-character delimiters such as ", ". A null token string appends nothing,
            /// because StringBuilder ignores null strings.
            /// </summary>
            public virtual string ToString(byte[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    int num2 = Math.Min(a.Length, maxCount);
                    if (format != null)
                    {
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    // As in the char version, the list can only be cut short here when the array
                    // holds more elements than maxCount.
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// Prints the float elements from start up to, but not including, start + count. For
            /// {0.5f, 1.5f, 2f} with start 1, count 2, tokens '(' ';' ')' and format "F1", it gives
            /// "(1.5;2.0)" in a culture whose decimal separator is a period.
            /// </summary>
            public virtual string ToString(float[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
            {
                int num;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                // When start is at or past the end of the array, only the two tokens are written,
                // so start 3 on a three-element array gives "()".
                if (a.Length > start)
                {
                    // num2 is the exclusive end index of the window, and the loop below runs from
                    // start + 1 up to it.
                    int num2 = start + count;
                    if (format != null)
                    {
                        // The element at start is written on its own so that the delimiter only
                        // separates neighbours inside the window.
                        builder.Append(a[start].ToString(format));
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[start]);
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num]);
                        }
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// String-token form of the float window printer; tokStart, tokDel and tokEnd may each
            /// be any length, including empty.
            /// </summary>
            public virtual string ToString(float[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
            {
                int num;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length > start)
                {
                    // Uses the same exclusive end as the char version: start 2 with count 3 stops
                    // before index 5.
                    int num2 = start + count;
                    if (format != null)
                    {
                        builder.Append(a[start].ToString(format));
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[start]);
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num]);
                        }
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// Float prefix printer that matches the byte version, except that a non-null format
            /// goes to Single.ToString, so "0.00" shows 1.5f as "1.50" under a culture that uses a
            /// period for decimals.
            /// </summary>
            public virtual string ToString(float[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    // The smaller of the length and maxCount sets how many leading elements are
                    // listed before the optional "..." marker.
                    int num2 = Math.Min(a.Length, maxCount);
                    if (format != null)
                    {
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        // With a null format, Append(float) writes the value's default string form
                        // under the current culture, the same text ToString() would give.
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// String-token float prefix printer. Passing "" for tokStart and tokEnd with tokDel ",
            /// " turns {1f,2f,3f} into the bare list "1, 2, 3".
            /// </summary>
            public virtual string ToString(float[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    int num2 = Math.Min(a.Length, maxCount);
                    if (format != null)
                    {
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// Double window printer that, apart from the element type, follows the float char
            /// version exactly, including writing only the tokens when start is not below the array
            /// length.
            /// </summary>
            public virtual string ToString(double[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
            {
                int num;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length > start)
                {
                    // With start 0 and count 1 only a[0] is printed, because the loop from 1 to 1
                    // never runs.
                    int num2 = start + count;
                    if (format != null)
                    {
                        builder.Append(a[start].ToString(format));
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[start]);
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num]);
                        }
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// String-token double window printer, for cases where a delimiter such as " | " needs
            /// more than one character.
            /// </summary>
            public virtual string ToString(double[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
            {
                int num;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length > start)
                {
                    int num2 = start + count;
                    if (format != null)
                    {
                        builder.Append(a[start].ToString(format));
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[start]);
                        for (num = start + 1; num < num2; num++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[num]);
                        }
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// Double prefix printer with char tokens. As with the other prefix printers, elements
            /// beyond maxCount are dropped unless showDots adds the marker.
            /// </summary>
            public virtual string ToString(double[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    int num2 = Math.Min(a.Length, maxCount);
                    if (format != null)
                    {
                        // A non-null format such as "E3" goes to Double.ToString, so 1234.56
                        // prints as "1.235E+003" under a culture that uses a period for decimals.
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                builder.Append(tokEnd);
                return builder.ToString();
            }

            /// <summary>
            /// String-token double prefix printer, the most general of the prefix forms: it accepts
            /// any token strings and any numeric format, and clamps the listed count to the array
            /// length in the same way.
            /// </summary>
            public virtual string ToString(double[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
            {
                int index;
                StringBuilder builder = new StringBuilder();
                builder.Append(tokStart);
                if (a.Length != 0)
                {
                    // For an array of four doubles and maxCount 2, only indices 0 and 1 are listed
                    // in the loops below.
                    int num2 = Math.Min(a.Length, maxCount);
                    if (format != null)
                    {
                        builder.Append(a[0].ToString(format));
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index].ToString(format));
                        }
                    }
                    else
                    {
                        builder.Append(a[0]);
                        for (index = 1; index < num2; index++)
                        {
                            builder.Append(tokDel);
                            builder.Append(a[index]);
                        }
                    }
                    if ((a.Length > num2) && showDots)
                    {
                        builder.Append("...");
                        builder.Append(a[num2]);
                    }
                }
                // tokEnd is appended on every path, including the empty-array case, so the output
                // always opens with tokStart and closes with tokEnd.
                builder.Append(tokEnd);
                return builder.ToString();
            }
        }
    }
}
