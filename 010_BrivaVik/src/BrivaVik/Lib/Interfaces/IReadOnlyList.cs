namespace BrivaVik;


/// <summary>
/// A basic readonly array interface.
/// </summary>
public interface IReadonlyList<T> : IReadonlyCollection<T>
{
    /// <summary>
    /// Returns the element at the given index.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    T this[int index] { get; }

    /// <summary>
    /// Returns the index of o in the array.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    int IndexOf(T item);
}
