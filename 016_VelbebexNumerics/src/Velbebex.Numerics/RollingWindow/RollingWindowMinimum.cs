using System.Numerics;

namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowMinimum<T> : RollingWindowBase<T> where T : struct, INumber<T>
    {
        public RollingWindowMinimum(long length) : base(length) { }
    }
}
