namespace Velbebex.Numerics.RollingWindow
{
    public sealed partial class RollingWindowMinimum<T>
    {
        /// <summary>Adds a value; <see cref="RollingWindowBase{T}.Current"/> is then the smallest of the last Length values.</summary>
        public override void Push(T value)
        {
            // Entries whose RemoveIndex has been reached have left the window.
            while (Queue.Count > 0 && Queue[0].RemoveIndex <= Index)
            {
                RemoveFromFront();
            }

            // Earlier values no smaller than the new one can never be the minimum again, so the
            // front stays the smallest.
            while (Queue.Count > 0 && Queue[Queue.Count - 1].Value.CompareTo(value) >= 0)
            {
                RemoveFromBack();
            }

            AddToBack(new IndexedValue(Index + Length, value));
            Index++;
        }
    }
}
