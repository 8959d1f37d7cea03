/*
 * Makes hashed collections treat double-valued commands as equal when IsDuplicate agrees, hashing
 * by Pid and Formula.
 */
using System.Collections.Generic;

namespace Velbebex.Automotive.OBD.Commands
{
    public class PidDuplicateEqualityComparer : IEqualityComparer<ObdiiBase<double>>
    {
        public bool Equals(ObdiiBase<double> x, ObdiiBase<double> y)
        {
            // A null x is never equal, not even to a null y.
            var b = ReferenceEquals(x, null);
            return b ? false : x.IsDuplicate(y);
        }

        public int GetHashCode(ObdiiBase<double> obj)
        {
            return obj.Pid ^ obj.Formula.GetHashCode();
        }
    }
}
