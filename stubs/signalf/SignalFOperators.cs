// Stand-in for two operators of BrivaVik.Signals.SignalF (010 BrivaVik) that 007's analyser uses and 010's SignalF
// lacks: the sample-by-sample quotient of two signals (resistance = voltage / current) and a constant minus a
// signal (voltage drop = initial voltage - voltage). They belong in 010's SignalF beside its "-" operator; until
// then BatteryTest compiles this file (C# 14 extension operators).
namespace BrivaVik.Signals
{
    internal static class SignalFOperators
    {
        extension(SignalF)
        {
            /// <summary>Quotient of two signals of the same sampling, sample by sample.</summary>
            public static SignalF operator /(SignalF s0, SignalF s1)
            {
                SignalF val = s0.Clone();
                for (int i = 0; i < val.Data.Length; i++)
                {
                    val.Data[i] /= s1.Data[i];
                }

                ((Signal)val).Invalidate();
                return val;
            }

            /// <summary>A constant minus a signal, sample by sample.</summary>
            public static SignalF operator -(double d, SignalF s)
            {
                SignalF val = s.Clone();
                for (int i = 0; i < val.Data.Length; i++)
                {
                    val.Data[i] = (float)(d - val.Data[i]);
                }

                ((Signal)val).Invalidate();
                return val;
            }
        }
    }
}
