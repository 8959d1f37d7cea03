using System.Numerics;

namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowMaximum<T> : RollingWindowBase<T> where T : struct, INumber<T>
    {
        public RollingWindowMaximum(long length) : base(length) { }
    }
}
