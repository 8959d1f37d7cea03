/*
 * A read-only observable view over a list of scopes, tagged with a type that is fixed at
 * initialization.
 */
using System.Collections.ObjectModel;

using NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

internal sealed class ScopeChannelCollection(ObservableCollection<ScopeChannel> channelCollections) : ReadOnlyObservableCollection<ScopeChannel>(channelCollections)
{
	public ScopeCollectionType Type { get; init; }
}
