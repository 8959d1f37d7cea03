/*
 * Tells whether a unit base is the order unit's base type.
 */
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    public static class OrderExtensions 
    {
        public static bool IsOrder(this UnitBase unit)
        {
            return unit is Order.OrderBase;
        }
    }
}
