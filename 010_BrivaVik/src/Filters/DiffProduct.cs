/*
 * Scores each sample by how far the samples x0 positions to its left and right both lie above it.
 * Each difference is clamped at zero and the two are multiplied, so only local dips give nonzero
 * output. Static overloads per element type do the array work. Instance overloads turn Time0 into
 * x0 by dividing by ScaleX and put the result in an empty clone of the input signal.
 */
using BrivaVik.Signals;
using System;

namespace BrivaVik.Filters;

public class DiffProduct
{
    protected double time0;

    public double Time0 { get { return time0; } set { time0 = value; } }

    public static short[] Run(short[] a, int x0)
    {
        var b = new short[a.Length];
        // Samples closer than x0 to either end stay 0 in the fresh array, and x0 0 yields all
        // zeros. Example with x0 1 and a = {5, 2, 7}: b[1] = (5-2)*(7-2) = 15.
        for (int i = x0; i < a.Length - x0; i += 1)
        {
            short l = (short)(a[i - x0] - a[i]);
            if (l < 0)
            {
                l = (short)0;
            }

            short r = (short)(a[i + x0] - a[i]);
            if (r < 0)
            {
                r = (short)0;
            }

            // The product is narrowed back to short, so results past short range wrap; for
            // example, 200*200 = 40000 becomes -25536.
            b[i] = (short)(l * r);
        }

        return b;
    }

    public static int[] Run(int[] a, int x0)
    {
        var b = new int[a.Length];
        for (int i = x0; i < a.Length - x0; i += 1)
        {
            int l = a[i - x0] - a[i];
            if (l < 0)
            {
                l = 0;
            }

            int r = a[i + x0] - a[i];
            if (r < 0)
            {
                r = 0;
            }

            // l * r is computed in int and wraps on overflow in the default unchecked context.
            b[i] = l * r;
        }

        return b;
    }

    public static float[] Run(float[] a, int x0)
    {
        var b = new float[a.Length];
        for (int i = x0; i < a.Length - x0; i += 1)
        {
            float l = a[i - x0] - a[i];
            if (l < 0f)
            {
                l = 0f;
            }

            float r = a[i + x0] - a[i];
            if (r < 0f)
            {
                r = 0f;
            }

            b[i] = l * r;
        }

        return b;
    }

    public static double[] Run(double[] a, int x0)
    {
        var b = new double[a.Length];
        for (int i = x0; i < a.Length - x0; i += 1)
        {
            double l = a[i - x0] - a[i];
            if (l < 0d)
            {
                l = 0d;
            }

            double r = a[i + x0] - a[i];
            if (r < 0d)
            {
                r = 0d;
            }

            b[i] = l * r;
        }

        return b;
    }

    public DiffProduct(double t0)
    {
        time0 = t0;
    }

    public Signal Run(Signal s)
    {
        if (s is SignalS)
            return Run((SignalS)s);
        if (s is SignalI)
            return Run((SignalI)s);
        if (s is SignalF)
            return Run((SignalF)s);
        if (s is SignalD)
            return Run((SignalD)s);
        throw new NotImplementedException("DiffProduct for signal of type " + s.GetType() + " not supported");
    }

    public SignalS Run(SignalS s)
    {
        var r = s.CloneEmpty();
        // The cast truncates, so Time0 0.025 over ScaleX 0.01 gives x0 2.
        r.Data = Run(s.Data, (int)(Time0 / s.ScaleX));
        return r;
    }

    public SignalI Run(SignalI s)
    {
        var r = s.CloneEmpty();
        r.Data = Run(s.Data, (int)(Time0 / s.ScaleX));
        return r;
    }

    public SignalF Run(SignalF s)
    {
        var r = s.CloneEmpty();
        r.Data = Run(s.Data, (int)(Time0 / s.ScaleX));
        return r;
    }

    public SignalD Run(SignalD s)
    {
        var r = s.CloneEmpty();
        r.Data = Run(s.Data, (int)(Time0 / s.ScaleX));
        return r;
    }
}
