using System.Collections.ObjectModel;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>A read-only list over an array.</summary>
internal sealed class ReadOnlyArrayList<T>(T[] items) : ReadOnlyCollection<T>(items);

/// <summary>A read-only list of one item.</summary>
internal sealed class SingleItemList<T>(T item) : ReadOnlyCollection<T>([item]);
