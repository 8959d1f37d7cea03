/*
 * Makes a vector from a magnitude alone; the other three arguments are zero.
 */
namespace Velbebex.Automotive.DSP
{
    public class PhaselessVector : Vector
    {
        public PhaselessVector(double magnitude)
            : base(0, 0, 0, magnitude)
        {
        }
    }
}
