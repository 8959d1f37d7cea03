/*
 * Provides one static entry point for array work: printing, element-wise arithmetic, in-place
 * edits, resizing, filling, searching and statistics such as average, sum, median, min and max,
 * over many numeric, complex and range element types. Almost every public method is a one-line
 * forward to the object held in the static `implementation` field. The `Implementation` property
 * reads and replaces that field, so the algorithms behind the whole API can be swapped at run
 * time. That field is the only shared state, and replacing it changes the target of every later
 * call from every caller in the process. Only the two byte-array formatters and the two-value Max
 * and Min helpers compute their results here; the short overloads fill in defaults ('[', ';', ']'
 * tokens, full length, index 0) and pass them through to the fullest overload.
 */
using System;

namespace BrivaVik;


/// <summary>
/// Give your arrays that SuperPower they always wanted.
/// <para>(here is a compilation of the most common stuff)</para>
/// </summary>
public static partial class ArrayTools
{
    /// <summary>
    /// Marker that the truncating byte formatter appends before the closing bracket when elements
    /// were left out, so a cut-off list reads like "[10;20...]" instead of looking complete.
    /// </summary>
    private const string ellipsis = "...";

    // only here to make it easier to checkout different/optimized implementations
    // and see the execution time of the results calculated by the current implmentation
    public static ArrayToolsImpl Implementation { get => implementation; set => implementation = value; }

    #region Print and field related functions
    #region template arguments
    /// <summary>
    /// Entry for any non-generic IEnumerable, such as lists or arrays typed as IEnumerable. It
    /// passes -1 as the length limit rather than a count, because an IEnumerable has no length to
    /// read here; how a negative limit is interpreted is decided by the implementation's ToString.
    /// </summary>
    public static string ToString(System.Collections.IEnumerable a)
    {
        return ToString(a, -1, '[', ';', ']');
    }
    public static string ToString(System.Collections.IEnumerable a, int maxLen)
    {
        return ToString(a, maxLen, '[', ';', ']');
    }
    public static string ToString(System.Collections.IEnumerable a, char start, char delimiter, char end)
    {
        return ToString(a, -1, start, delimiter, end);
    }
    public static string ToString(System.Collections.IEnumerable a, string start, string delimiter, string end)
    {
        return ToString(a, -1, start, delimiter, end);
    }
    /// <summary>
    /// The char-token and string-token forms are separate overloads, so calls with character
    /// literals and calls with string literals both bind directly without conversion. Both forms go
    /// to the implementation with the limit unchanged.
    /// </summary>
    public static string ToString(System.Collections.IEnumerable a, int maxLen, char start, char delimiter, char end)
    {
        return implementation.ToString(a, maxLen, start, delimiter, end);
    }
    public static string ToString(System.Collections.IEnumerable a, int maxLen, string start, string delimiter, string end)
    {
        return implementation.ToString(a, maxLen, start, delimiter, end);
    }
    // array list
    public static string ToString<T>(T[] a)
    {
        // Unlike the IEnumerable overloads, the array overloads default the limit to a.Length
        // instead of -1. Because a.Length is read here, a null array throws NullReferenceException
        // before anything reaches the implementation.
        return ToString<T>(a, a.Length, '[', ';', ']');
    }
    public static string ToString<T>(T[] a, int maxLen)
    {
        return ToString<T>(a, maxLen, '[', ';', ']');
    }
    public static string ToString<T>(T[] a, char start, char delimiter, char end)
    {
        return ToString<T>(a, a.Length, start, delimiter, end);
    }
    public static string ToString<T>(T[] a, string start, string delimiter, string end)
    {
        return ToString<T>(a, a.Length, start, delimiter, end);
    }
    public static string ToString<T>(T[] a, int maxLen, char start, char delimiter, char end)
    {
        // The cast to the non-generic IEnumerable makes overload resolution pick the
        // implementation's IEnumerable method, so arrays go through the same formatting path as
        // the overloads above; T plays no part in choosing it.
        return implementation.ToString((System.Collections.IEnumerable)a, maxLen, start, delimiter, end);
    }
    public static string ToString<T>(T[] a, int maxLen, string start, string delimiter, string end)
    {
        return implementation.ToString((System.Collections.IEnumerable)a, maxLen, start, delimiter, end);
    }
    #endregion
    #region explicit only
    public static string ToString(byte[] a, string format)
    {
        // Both arguments are checked up front, so a null format throws ArgumentNullException even
        // for an empty array, where the format would never be used.
        if (a == null) throw new ArgumentNullException("Bytes");
        if (format == null) throw new ArgumentNullException("Format");

        string s = "[";
        // The first element is written without a delimiter and each later one is prefixed with
        // ";", so there is no trailing separator and an empty array yields "[]". Example: {1, 2,
        // 255} with format "X2" gives "[01;02;FF]".
        if (a.Length > 0) s += a[0].ToString(format);
        for (int i = 1; i < a.Length; i++)
        {
            s += ";" + a[i].ToString(format);
        }

        return s + "]";
    }
    /// <summary>
    /// data ToString
    /// </summary>
    public static string ToString(byte[] a, string format, int maxLen, bool showDots)
    {
        if (a == null) throw new ArgumentNullException("Bytes");
        if (format == null) throw new ArgumentNullException("Format");

        string s = "[";
        // The printed count is clamped to the array length, so a limit larger than the array is
        // harmless: {10, 20, 30} with maxLen 5 gives end 3 and "[10;20;30]" with no dots.
        int end = Math.Min(a.Length, maxLen);
        // If end is 0 or below (maxLen 0 or negative), no element is written and the loop below
        // does not run.
        if (end > 0) s += a[0].ToString(format);
        for (int i = 1; i < end; i++)
        {
            s += ";" + a[i].ToString(format);
        }
        // Dots are added only when elements were actually dropped and showDots is true. Example:
        // {10, 20, 30}, format "D", maxLen 2, showDots true gives "[10;20...]". With maxLen 0, the
        // same array gives "[...]".
        if (end < a.Length && showDots) s += ellipsis;
        return s + "]";
    }

    /// <summary>
    /// Formats the whole float array from index 0 with the default '[', ';', ']' tokens. A null
    /// array throws NullReferenceException here, when a.Length is read.
    /// </summary>
    public static string ToString(float[] a, string format)
    {
        return ToString(a, 0, a.Length, '[', ';', ']', format);
    }

    /// <summary>
    /// The start/count overloads select a window of the array. The maxCount/showDots overloads take
    /// the same kind of limit-and-dots arguments as the byte formatter above, but every one of
    /// these float overloads leaves the formatting to the implementation.
    /// </summary>
    public static string ToString(float[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
    {
        return implementation.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(float[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
    {
        return implementation.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(float[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
    {
        return implementation.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(float[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
    {
        return implementation.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
    }

    public static string ToString(double[] a, string format)
    {
        return ToString(a, 0, a.Length, '[', ';', ']', format);
    }

    public static string ToString(double[] a, int start, int count, char tokStart, char tokDel, char tokEnd, string format)
    {
        return implementation.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(double[] a, int start, int count, string tokStart, string tokDel, string tokEnd, string format)
    {
        return implementation.ToString(a, start, count, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(double[] a, int maxCount, bool showDots, char tokStart, char tokDel, char tokEnd, string format)
    {
        return implementation.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
    }
    public static string ToString(double[] a, int maxCount, bool showDots, string tokStart, string tokDel, string tokEnd, string format)
    {
        return implementation.ToString(a, maxCount, showDots, tokStart, tokDel, tokEnd, format);
    }
    #endregion
    #endregion

    #region Abs
    /// <summary>
    /// AbsI is declared with `this`, so it can be called as an extension method, for example
    /// samples.AbsI(). It returns void and does not take the array by ref, so any result is visible
    /// only through the contents of the array passed in.
    /// </summary>
    public static void AbsI(this short[] a)
    {
        implementation.AbsI(a);
    }
    public static void AbsI(this int[] a)
    {
        implementation.AbsI(a);
    }
    public static void AbsI(this float[] a)
    {
        implementation.AbsI(a);
    }
    public static void AbsI(this double[] a)
    {
        implementation.AbsI(a);
    }

    public static short[] Abs(short[] a)
    {
        // The Abs overloads return an array instead of void and are not extension methods, so they
        // are called as ArrayTools.Abs(a).
        return implementation.Abs(a);
    }
    public static int[] Abs(int[] a)
    {
        return implementation.Abs(a);
    }
    public static float[] Abs(float[] a)
    {
        return implementation.Abs(a);
    }
    public static double[] Abs(double[] a)
    {
        return implementation.Abs(a);
    }
    #endregion
    #region Invert
    public static void InvertI(Array a)
    {
        // The Array overload accepts any array type. For short[], int[], float[] and double[]
        // arguments, the compiler binds the typed overloads below, because they are more specific
        // than Array.
        implementation.InvertI(a);
    }
    public static void InvertI(short[] a)
    {
        implementation.InvertI(a);
    }
    public static void InvertI(int[] a)
    {
        implementation.InvertI(a);
    }
    public static void InvertI(float[] a)
    {
        implementation.InvertI(a);
    }
    public static void InvertI(double[] a)
    {
        implementation.InvertI(a);
    }
    #endregion
    #region Add/Subtract/Multiply/Divide
    // we could write a template and use an enum type for operations,
    // but it can create ambiguities in other code calling it.
    // with 3 datatypes, this is safer
    #region template
    public static T[] Add<T>(T[] a, T n)
    {
        // T carries no constraint, so the compiler accepts any element type. Whether adding n is
        // meaningful for that type is decided only inside the implementation's Add<T>.
        return implementation.Add<T>(a, n);
    }
    #endregion

    public static double[] Add(double[] a, double d)
    {
        // The scalar overload adds d to the array; the array overload below pairs a0 with a1. Both
        // return an array produced by the implementation.
        return implementation.Add(a, d);
    }
    public static double[] Add(double[] a0, double[] a1)
    {
        return implementation.Add(a0, a1);
    }

    #region consistency check
    #region consistency check Add
    public static sbyte[] AddI(sbyte[] srcdest, sbyte[] src)
    {
        // Every AddI takes the destination first (srcdest) and returns an array of that same type,
        // so the result can be used directly in an expression.
        return implementation.AddI(srcdest, src);
    }

    public static short[] AddI(short[] srcdest, short[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static ushort[] AddI(ushort[] srcdest, ushort[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static ushort[] AddI(ushort[] srcdest, int[] src)
    {
        // The destination is ushort[] but the source is int[], so each sum has to end up back in
        // the 0..65535 element range; how that conversion is done is left to the implementation.
        return implementation.AddI(srcdest, src);
    }

    public static int[] AddI(int[] srcdest, int src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static int[] AddI(int[] srcdest, int[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static int[] AddI(int[] srcdest, short[] src)
    {
        // Mixed pairs such as int[] with short[] or int[] with ushort[] let a narrower source be
        // added into a wider destination without the caller converting it first.
        return implementation.AddI(srcdest, src);
    }

    public static int[] AddI(int[] srcdest, ushort[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static float[] AddI(float[] srcdest, float src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static float[] AddI(float[] srcdest, float[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static double[] AddI(double[] srcdest, double src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static double[] AddI(double[] srcdest, double[] src)
    {
        return implementation.AddI(srcdest, src);
    }

    public static Ranges.RangeF[] AddI(Ranges.RangeF[] srcdest, float src)
    {
        // The range overloads apply a float to RangeF elements: one value for all elements here,
        // or one value per element in the float[] form below.
        return implementation.AddI(srcdest, src);
    }

    public static Ranges.RangeF[] AddI(Ranges.RangeF[] srcdest, float[] src)
    {
        return implementation.AddI(srcdest, src);
    }
    #endregion
    #region consistency check Subtract
    public static short[] Subtract(short[] src0, short src1)
    {
        // The scalar can come first or second, and each position is its own overload, so swapping
        // the arguments selects a different method rather than the same operation.
        return implementation.Subtract(src0, src1);
    }

    public static short[] Subtract(short src0, short[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static short[] Subtract(short[] src0, short[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static ushort[] Subtract(ushort[] src0, ushort src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static ushort[] Subtract(ushort src0, ushort[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static ushort[] Subtract(ushort[] src0, ushort[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static int[] Subtract(int[] src0, int src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static int[] Subtract(int src0, int[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static int[] Subtract(int[] src0, int[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static float[] Subtract(float[] src0, float src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static float[] Subtract(float src0, float[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static float[] Subtract(float[] src0, float[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static double[] Subtract(double[] src0, double src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static double[] Subtract(double src0, double[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static double[] Subtract(double[] src0, double[] src1)
    {
        return implementation.Subtract(src0, src1);
    }

    public static sbyte[] SubtractI(sbyte[] srcdest, sbyte[] src)
    {
        // The SubtractI overloads mirror the AddI set, with the destination array first and
        // returned, but there is no overload with a scalar source.
        return implementation.SubtractI(srcdest, src);
    }

    public static short[] SubtractI(short[] srcdest, short[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static ushort[] SubtractI(ushort[] srcdest, ushort[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static ushort[] SubtractI(ushort[] srcdest, int[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static int[] SubtractI(int[] srcdest, int[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static int[] SubtractI(int[] srcdest, ushort[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static float[] SubtractI(float[] srcdest, float[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }

    public static float[] SubtractI(float[] srcdest0, int index0, float[] src1, int index1, int length)
    {
        // The windowed overload lets index0 and index1 choose separate start offsets in each
        // array, with one shared length for both.
        return implementation.SubtractI(srcdest0, index0, src1, index1, length);
    }

    public static double[] SubtractI(double[] srcdest, double[] src)
    {
        return implementation.SubtractI(srcdest, src);
    }
    #endregion
    #region consistency check Abs squared
    public static void Magnitude(ComplexSingle[] src, float[] dst, int count)
    {
        // This overload writes into the caller-supplied dst and returns nothing, so its results
        // reach the caller only through dst; count limits how many elements are handled.
        implementation.Magnitude(src, dst, count);
    }
    public static float[] Magnitude(ComplexSingle[] src)
    {
        // These overloads return a float array instead of filling one supplied by the caller; the
        // count form limits how many source elements are used.
        return implementation.Magnitude(src);
    }
    public static float[] Magnitude(ComplexSingle[] src, int count)
    {
        return implementation.Magnitude(src, count);
    }

    public static void Magnitude(ComplexDouble[] src, double[] dst, int count)
    {
        implementation.Magnitude(src, dst, count);
    }
    public static double[] Magnitude(ComplexDouble[] src)
    {
        return implementation.Magnitude(src);
    }
    #endregion
    #region template
    public static T[] Magnitude<T>(IComplex<T>[] src)
    {
        // The generic form works on any IComplex<T> element and returns T values, so complex types
        // other than ComplexSingle and ComplexDouble can use it.
        return implementation.Magnitude<T>(src);
    }
    #endregion
    #region consistency check Multiply
    public static float[] Multiply(float[] src0, float src1)
    {
        // Multiply is offered as array×scalar, scalar×array and array×array for float and double,
        // with each argument order as a separate overload.
        return implementation.Multiply(src0, src1);
    }

    public static float[] Multiply(float src0, float[] src1)
    {
        return implementation.Multiply(src0, src1);
    }

    public static float[] Multiply(float[] src0, float[] src1)
    {
        return implementation.Multiply(src0, src1);
    }

    public static double[] Multiply(double[] src0, double src1)
    {
        return implementation.Multiply(src0, src1);
    }

    public static double[] Multiply(double src0, double[] src1)
    {
        return implementation.Multiply(src0, src1);
    }

    public static double[] Multiply(double[] src0, double[] src1)
    {
        return implementation.Multiply(src0, src1);
    }

    public static short[] MultiplyI(short[] srcdest, short src)
    {
        return implementation.MultiplyI(srcdest, src);
    }

    public static short[] MultiplyI(short[] srcdest, double src)
    {
        // The factor is a double while the elements stay short (and int in the overload below), so
        // each product has to be converted back to the array's integer type by the implementation.
        return implementation.MultiplyI(srcdest, src);
    }

    public static int[] MultiplyI(int[] srcdest, int src)
    {
        return implementation.MultiplyI(srcdest, src);
    }

    public static int[] MultiplyI(int[] srcdest, double src)
    {
        return implementation.MultiplyI(srcdest, src);
    }

    public static float[] MultiplyI(float[] srcdest, float src)
    {
        return implementation.MultiplyI(srcdest, src);
    }

    public static double[] MultiplyI(double[] srcdest, double src)
    {
        return implementation.MultiplyI(srcdest, src);
    }

    public static Ranges.RangeF[] MultiplyI(Ranges.RangeF[] srcdest, float src)
    {
        // Scales every RangeF element by one float.
        return implementation.MultiplyI(srcdest, src);
    }

    #endregion
    #region consistency check Divide
    public static float[] Divide(float[] src0, float src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static float[] Divide(float src0, float[] src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static float[] Divide(float[] src0, float[] src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static double[] Divide(double[] src0, double src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static double[] Divide(double src0, double[] src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static double[] Divide(double[] src0, double[] src1)
    {
        return implementation.Divide(src0, src1);
    }

    public static short[] DivideI(short[] srcdest, short src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static short[] DivideI(short src, short[] srcdest)
    {
        // In the scalar-first forms, the array is still the parameter named srcdest, so the array
        // operand is the one passed as the destination even though it comes second.
        return implementation.DivideI(src, srcdest);
    }

    public static short[] DivideI(short[] srcdest, short[] src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static ushort[] DivideI(ushort[] srcdest, ushort src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static ushort[] DivideI(ushort src, ushort[] srcdest)
    {
        return implementation.DivideI(src, srcdest);
    }

    public static ushort[] DivideI(ushort[] srcdest, ushort[] src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static int[] DivideI(int[] srcdest, int src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static int[] DivideI(int src, int[] srcdest)
    {
        return implementation.DivideI(src, srcdest);
    }

    public static int[] DivideI(int[] srcdest, int[] src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static int[] DivideI(int[] srcdest, short[] src)
    {
        // int destinations can also be divided element by element by short[] and ushort[] sources,
        // like the mixed AddI overloads.
        return implementation.DivideI(srcdest, src);
    }

    public static int[] DivideI(int[] srcdest, ushort[] src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static float[] DivideI(float[] srcdest, float src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static float[] DivideI(float src, float[] srcdest)
    {
        return implementation.DivideI(src, srcdest);
    }

    public static float[] DivideI(float[] srcdest, float[] src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static double[] DivideI(double[] srcdest, double src)
    {
        return implementation.DivideI(srcdest, src);
    }

    public static double[] DivideI(double src, double[] srcdest)
    {
        return implementation.DivideI(src, srcdest);
    }

    public static double[] DivideI(double[] srcdest, double[] src)
    {
        return implementation.DivideI(srcdest, src);
    }
    #endregion
    #region consistency check Diff
    public static short[] Diff(short[] src)
    {
        // Diff takes either the whole array or the part chosen by x0 and x1; which bounds are
        // inclusive is decided by the implementation.
        return implementation.Diff(src);
    }
    public static short[] Diff(short[] src, int x0, int x1)
    {
        return implementation.Diff(src, x0, x1);
    }

    public static int[] Diff(int[] src)
    {
        return implementation.Diff(src);
    }
    public static int[] Diff(int[] src, int x0, int x1)
    {
        return implementation.Diff(src, x0, x1);
    }

    public static float[] Diff(float[] src)
    {
        return implementation.Diff(src);
    }
    public static float[] Diff(float[] src, int x0, int x1)
    {
        return implementation.Diff(src, x0, x1);
    }

    public static double[] Diff(double[] src)
    {
        return implementation.Diff(src);
    }
    public static double[] Diff(double[] src, int x0, int x1)
    {
        return implementation.Diff(src, x0, x1);
    }

    public static short[] DiffI(short[] srcdest)
    {
        // DiffI takes only the destination array and returns an array of the same type, with no
        // range form.
        return implementation.DiffI(srcdest);
    }

    public static int[] DiffI(int[] srcdest)
    {
        return implementation.DiffI(srcdest);
    }

    public static float[] DiffI(float[] srcdest)
    {
        return implementation.DiffI(srcdest);
    }

    public static double[] DiffI(double[] srcdest)
    {
        return implementation.DiffI(srcdest);
    }
    #endregion
    #endregion
    #endregion

    #region Extend / Truncate
    public static void ExtendLeft(ref short[] a, int numSamples, short value)
    {
        // The array is passed by ref because a .NET array cannot change length, so the
        // implementation can store a new, longer array in the caller's variable. Callers should
        // read their variable after the call and not keep the old reference.
        implementation.ExtendLeft(ref a, numSamples, value);
    }
    public static void ExtendLeft(ref int[] a, int numSamples, int value)
    {
        implementation.ExtendLeft(ref a, numSamples, value);
    }
    public static void ExtendLeft(ref float[] a, int numSamples, float value)
    {
        implementation.ExtendLeft(ref a, numSamples, value);
    }
    public static void ExtendLeft(ref double[] a, int numSamples, double value)
    {
        implementation.ExtendLeft(ref a, numSamples, value);
    }
    public static void ExtendLeft(ref Ranges.RangeS[] a, int numSamples, Ranges.RangeS value)
    {
        // The same ref pattern applies to RangeS elements, with a RangeS value used for the new
        // slots.
        implementation.ExtendLeft(ref a, numSamples, value);
    }

    public static void ExtendRight(ref short[] a, int numSamples, short value)
    {
        implementation.ExtendRight(ref a, numSamples, value);
    }
    public static void ExtendRight(ref int[] a, int numSamples, int value)
    {
        implementation.ExtendRight(ref a, numSamples, value);
    }
    public static void ExtendRight(ref float[] a, int numSamples, float value)
    {
        implementation.ExtendRight(ref a, numSamples, value);
    }
    public static void ExtendRight(ref double[] a, int numSamples, double value)
    {
        implementation.ExtendRight(ref a, numSamples, value);
    }
    public static void ExtendRight<T>(ref T[] a, int numSamples, T value)
    {
        // The generic form covers any element type. For short, int, float and double arrays, the
        // typed overloads above are chosen, because C# prefers a non-generic overload when both
        // match equally.
        implementation.ExtendRight<T>(ref a, numSamples, value);
    }

    public static void TruncateLeft<T>(ref T[] a, int numSamples)
    {
        // Truncation also takes the array by ref, since a shorter array likewise needs a new array
        // stored in the caller's variable.
        implementation.TruncateLeft<T>(ref a, numSamples);
    }

    public static void TruncateRight<T>(ref T[] a, int numSamples)
    {
        implementation.TruncateRight<T>(ref a, numSamples);
    }
    #endregion
    #region SetValue
    #region template
    public static void SetValue<T>(T[] a, T value)
    {
        // The whole-array form fills every slot; the start/end form below fills only a section,
        // with the bounds interpreted by the implementation.
        implementation.SetValue<T>(a, value);
    }
    public static void SetValue<T>(T[] a, int start, int end, T value)
    {
        implementation.SetValue<T>(a, start, end, value);
    }
    #endregion

    public static void SetValue(Array a, double value)
    {
        // Accepts any array type but always takes the value as a double, so converting it to the
        // element type is left to the implementation.
        implementation.SetValue(a, value);
    }
    public static void SetValue(Array a, int start, int end, double value)
    {
        implementation.SetValue(a, start, end, value);
    }
    public static void SetValue(short[] a, short value)
    {
        implementation.SetValue(a, value);
    }
    public static void SetValue(short[] a, int start, int end, short value)
    {
        implementation.SetValue(a, start, end, value);
    }
    public static void SetValue(int[] a, int value)
    {
        implementation.SetValue(a, value);
    }
    public static void SetValue(int[] a, int start, int end, int value)
    {
        implementation.SetValue(a, start, end, value);
    }
    public static void SetValue(float[] a, float value)
    {
        implementation.SetValue(a, value);
    }
    public static void SetValue(float[] a, int start, int end, float value)
    {
        implementation.SetValue(a, start, end, value);
    }
    public static void SetValue(double[] a, double value)
    {
        implementation.SetValue(a, value);
    }
    public static void SetValue(double[] a, int start, int end, double value)
    {
        implementation.SetValue(a, start, end, value);
    }
    #endregion
    #region Find
    public static int Find(short[] a, short value)
    {
        // Each Find returns an int position. The FindAprox overloads add a margin for tolerant
        // matching of float and double values, and also accept List<float> and List<double>.
        return implementation.Find(a, value);
    }
    public static int Find(int[] a, int value)
    {
        return implementation.Find(a, value);
    }
    public static int Find(float[] a, float value)
    {
        return implementation.Find(a, value);
    }
    public static int Find(double[] a, double value)
    {
        return implementation.Find(a, value);
    }
    public static int FindAprox(float[] a, float value, float margin)
    {
        return implementation.FindAprox(a, value, margin);
    }
    public static int FindAprox(System.Collections.Generic.List<float> a, float value, float margin)
    {
        return implementation.FindAprox(a, value, margin);
    }
    public static int FindAprox(double[] a, double value, double margin)
    {
        return implementation.FindAprox(a, value, margin);
    }
    public static int FindAprox(System.Collections.Generic.List<double> a, double value, double margin)
    {
        return implementation.FindAprox(a, value, margin);
    }
    #endregion


    #region Average
    public static sbyte Average(sbyte[] a)
    {
        // For integer element types the average is returned in the element type itself, so a
        // fractional result cannot come back from these overloads.
        return implementation.Average(a);
    }
    public static sbyte Average(sbyte[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static double AverageAsDouble(short[] a, int x0, int x1)
    {
        // The only overload that returns a short-array average as a double; it takes a range, with
        // no whole-array form.
        return implementation.AverageAsDouble(a, x0, x1);
    }

    public static byte Average(byte[] a)
    {
        return implementation.Average(a);
    }
    public static byte Average(byte[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static short Average(short[] a)
    {
        return implementation.Average(a);
    }
    public static short Average(short[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }
    public static ushort Average(ushort[] a)
    {
        return implementation.Average(a);
    }
    public static ushort Average(ushort[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static int Average(int[] a)
    {
        return implementation.Average(a);
    }
    public static int Average(int[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static float Average(float[] a)
    {
        return implementation.Average(a);
    }
    public static float Average(float[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static double Average(double[] a)
    {
        return implementation.Average(a);
    }
    public static double Average(double[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static double Average(PointD[] a)
    {
        // Averages PointD elements into a single double; which component is averaged is decided by
        // the implementation.
        return implementation.Average(a);
    }
    public static double Average(PointD[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }

    public static sbyte Average(Ranges.RangeSB[] a)
    {
        // The range arrays are reduced to one scalar of the range's element type (sbyte for
        // RangeSB, short for RangeS).
        return implementation.Average(a);
    }
    public static sbyte Average(Ranges.RangeSB[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }
    public static short Average(Ranges.RangeS[] a)
    {
        return implementation.Average(a);
    }
    public static short Average(Ranges.RangeS[] a, int x0, int x1)
    {
        return implementation.Average(a, x0, x1);
    }
    #endregion
    #region SlidingAverage
    public static short[] SlidingAverage(short[] a, int avgCount)
    {
        // avgCount sets the size of the sliding window; the result is a new array of the same
        // element type as the input.
        return implementation.SlidingAverage(a, avgCount);
    }

    public static int[] SlidingAverage(int[] a, int avgCount)
    {
        return implementation.SlidingAverage(a, avgCount);
    }

    public static float[] SlidingAverage(float[] a, int avgCount)
    {
        return implementation.SlidingAverage(a, avgCount);
    }

    public static double[] SlidingAverage(double[] a, int avgCount)
    {
        return implementation.SlidingAverage(a, avgCount);
    }
    #endregion
    #region Sum
    public static double Sum(short[] a)
    {
        // Every Sum returns double, whether the elements are short, int, float or double, so the
        // total is not returned in the narrow element type.
        return implementation.Sum(a);
    }
    public static double Sum(short[] a, int x0, int x1)
    {
        return implementation.Sum(a, x0, x1);
    }

    public static double Sum(int[] a)
    {
        return implementation.Sum(a);
    }
    public static double Sum(int[] a, int x0, int x1)
    {
        return implementation.Sum(a, x0, x1);
    }

    public static double Sum(float[] a)
    {
        return implementation.Sum(a);
    }
    public static double Sum(float[] a, int x0, int x1)
    {
        return implementation.Sum(a, x0, x1);
    }

    public static double Sum(double[] a)
    {
        return implementation.Sum(a);
    }
    public static double Sum(double[] a, int x0, int x1)
    {
        return implementation.Sum(a, x0, x1);
    }
    #endregion
    #region Median
    public static T Median<T>(T[] a)
    {
        // T has no constraint and no comparer is passed, so how elements are ordered to find the
        // median is entirely up to the implementation.
        return implementation.Median<T>(a);
    }
    public static T Median<T>(T[] a, int x0, int x1)
    {
        return implementation.Median<T>(a, x0, x1);
    }
    #endregion
    #region Sort
    public static void SortI<T>(T[] a, Comparison<T> comparison)
    {
        // SortI returns void, so any effect is on the array passed in, while Sort returns an
        // array. Both order elements with the caller's Comparison<T>.
        implementation.SortI<T>(a, comparison);
    }
    public static T[] Sort<T>(T[] a, Comparison<T> comparison)
    {
        return implementation.Sort<T>(a, comparison);
    }
    #endregion
    #region Max
    public static short Max(short v0, short v1)
    {
        // When v0 is not strictly greater, v1 is returned, so equal inputs return v1.
        return v0 > v1 ? v0 : v1;
    }
    public static short Max(short[] a)
    {
        // The out index overloads also report where the maximum was found; the start/end overloads
        // limit the search to a section.
        return implementation.Max(a);
    }
    public static short Max(short[] a, int start, int end)
    {
        return implementation.Max(a, start, end);
    }
    public static short Max(short[] a, out int index)
    {
        return implementation.Max(a, out index);
    }
    public static short Max(short[] a, int start, int end, out int index)
    {
        return implementation.Max(a, start, end, out index);
    }

    public static int Max(int v0, int v1)
    {
        return v0 > v1 ? v0 : v1;
    }
    public static int Max(int[] a)
    {
        return implementation.Max(a);
    }
    public static int Max(int[] a, int start, int end)
    {
        return implementation.Max(a, start, end);
    }
    public static int Max(int[] a, out int index)
    {
        return implementation.Max(a, out index);
    }
    public static int Max(int[] a, int start, int end, out int index)
    {
        return implementation.Max(a, start, end, out index);
    }

    public static float Max(float v0, float v1)
    {
        // Any comparison with NaN is false, so Max(float.NaN, 1f) returns 1f but Max(1f,
        // float.NaN) returns NaN; the double overload below behaves the same way.
        return v0 > v1 ? v0 : v1;
    }
    public static float Max(float[] a)
    {
        return implementation.Max(a);
    }
    public static float Max(float[] a, int start, int end)
    {
        return implementation.Max(a, start, end);
    }
    public static float Max(float[] a, out int index)
    {
        return implementation.Max(a, out index);
    }
    public static float Max(float[] a, int start, int end, out int index)
    {
        return implementation.Max(a, start, end, out index);
    }

    public static double Max(double v0, double v1)
    {
        return v0 > v1 ? v0 : v1;
    }
    public static double Max(double[] a)
    {
        return implementation.Max(a);
    }
    public static double Max(double[] a, int start, int end)
    {
        return implementation.Max(a, start, end);
    }
    public static double Max(double[] a, out int index)
    {
        return implementation.Max(a, out index);
    }
    public static double Max(double[] a, int start, int end, out int index)
    {
        return implementation.Max(a, start, end, out index);
    }
    #endregion
    #region Min
    public static short Min(short v0, short v1)
    {
        // When v0 is not strictly smaller, v1 is returned, so equal inputs return v1.
        return v0 < v1 ? v0 : v1;
    }
    public static short Min(short[] a)
    {
        return implementation.Min(a);
    }
    public static short Min(short[] a, int start, int end)
    {
        return implementation.Min(a, start, end);
    }
    public static short Min(short[] a, out int index)
    {
        return implementation.Min(a, out index);
    }
    public static short Min(short[] a, int start, int end, out int index)
    {
        return implementation.Min(a, start, end, out index);
    }

    public static int Min(int v0, int v1)
    {
        return v0 < v1 ? v0 : v1;
    }
    public static int Min(int[] a)
    {
        return implementation.Min(a);
    }
    public static int Min(int[] a, int start, int end)
    {
        return implementation.Min(a, start, end);
    }
    public static int Min(int[] a, out int index)
    {
        return implementation.Min(a, out index);
    }
    public static int Min(int[] a, int start, int end, out int index)
    {
        return implementation.Min(a, start, end, out index);
    }

    public static float Min(float v0, float v1)
    {
        // As with Max, the result depends on argument order when NaN is involved: Min(float.NaN,
        // 1f) returns 1f, and Min(1f, float.NaN) returns NaN.
        return v0 < v1 ? v0 : v1;
    }
    public static float Min(float[] a)
    {
        return implementation.Min(a);
    }
    public static float Min(float[] a, int start, int end)
    {
        return implementation.Min(a, start, end);
    }
    public static float Min(float[] a, out int index)
    {
        return implementation.Min(a, out index);
    }
    public static float Min(float[] a, int start, int end, out int index)
    {
        return implementation.Min(a, start, end, out index);
    }

    public static double Min(double v0, double v1)
    {
        return v0 < v1 ? v0 : v1;
    }
    /// <summary>
    /// The whole-array and start/end forms for double arrays are forwarded unchanged to the
    /// implementation.
    /// </summary>
    public static double Min(double[] a)
    {
        return implementation.Min(a);
    }
    public static double Min(double[] a, int start, int end)
    {
        return implementation.Min(a, start, end);
    }
    #endregion
}
