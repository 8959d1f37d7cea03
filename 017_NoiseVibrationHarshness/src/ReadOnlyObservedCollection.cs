/*
 * A read-only view over an observable channel collection that passes on its change notifications.
 */
using System.Collections.ObjectModel;

internal sealed class ReadOnlyObservedCollection : ReadOnlyObservableCollection<ChannelBase>
{
    public ReadOnlyObservedCollection(ObservableCollection<ChannelBase> channels) : base(channels)
    {
    }
}
