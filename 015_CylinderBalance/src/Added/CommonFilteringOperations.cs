using System;

namespace Velbebex.Common.Dsp
{
    /// <summary>
    /// Array helpers of the signal processing.
    /// </summary>
    public static class CommonFilteringOperations
    {
        /// <summary>
        /// Null data throws ArgumentNullException; values beyond float range become infinity.
        /// </summary>
        public static float[] ConvertDataToFloat(double[] data)
        {
            return Array.ConvertAll(data, value => (float)value);
        }
    }
}
