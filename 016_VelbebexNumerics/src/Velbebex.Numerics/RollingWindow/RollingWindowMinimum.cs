/*
 * Rolling-window minimum over struct values; the constructor passes the length to the base, which
 * rejects lengths below 3.
 */
using System.Numerics;

namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowMinimum<T> : RollingWindowBase<T> where T : struct, IComparable<T>, IEquatable<T>, IFormattable, IConvertible
    {
        public RollingWindowMinimum(long length) : base(length) { }
    }
}
