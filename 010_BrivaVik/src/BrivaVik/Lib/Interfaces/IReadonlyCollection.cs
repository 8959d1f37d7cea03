using System.Collections.Generic;

namespace BrivaVik;

/// <summary>
/// A basic readonly collection interface.
/// </summary>
public interface IReadonlyCollection<T> : IEnumerable<T>
{
    /// <summary>
    /// Property for the number of objects in the collection.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Returns true if the array contains an object equal to o.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    bool Contains(T item);

    /// <summary>
    /// Copies the array to a compatible array.
    /// </summary>
    /// <param name="array"></param>
    /// <param name="arrayIndex"></param>
    void CopyTo(T[] array, int arrayIndex);
}
