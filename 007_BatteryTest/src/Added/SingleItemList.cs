using System.Collections.ObjectModel;

/// <summary>A read-only list of one item.</summary>
internal sealed class SingleItemList<T>(T item) : ReadOnlyCollection<T>([item]);
