using System;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness
{
    public static partial class ExtensionMethods
    {
        /// <summary>The smallest value the formula of <paramref name="pid"/> gives for data bytes from 00 to FF.</summary>
        public static double GetMinValue(this ObdiiCustom pid) => Math.Min(Evaluate(pid, 0x00), Evaluate(pid, 0xFF));

        /// <summary>The largest value the formula of <paramref name="pid"/> gives for data bytes from 00 to FF.</summary>
        public static double GetMaxValue(this ObdiiCustom pid) => Math.Max(Evaluate(pid, 0x00), Evaluate(pid, 0xFF));

        private static double Evaluate(ObdiiCustom pid, byte dataByte)
        {
            var probe = (ObdiiCustom)pid.Clone();
            byte[] response = new byte[2 + 26];
            response[0] = 0x41;
            response[1] = pid.Pid;
            for (int i = 2; i < response.Length; i++)
            {
                response[i] = dataByte;
            }

            probe.InterpretRawResponseData(response);
            return double.IsNaN(probe.Result) || double.IsInfinity(probe.Result) ? 0.0 : probe.Result;
        }
    }
}
