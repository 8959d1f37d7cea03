/*
 * Builds display names for a group of results from the vibration settings. Both methods take the
 * channel index of each non-null result and look up its channel tag number in the channel
 * configuration. They keep the display channels whose number is among those found, and pass them,
 * with the current display mode and the first result's channel index, to the configuration
 * behaviour, which produces the text. The final flag is false for the list view title and true for
 * the tooltip header.
 */
using System.Linq;
using MelnoZa.Common;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;

internal sealed class ResultsNameFormatter : IResultsNameCreator
{
    private readonly VibrationSettings vibrationSettings;
    private readonly System.Collections.Generic.IEnumerable<IResults> results;

    internal ResultsNameFormatter(VibrationSettings vs, System.Collections.Generic.IEnumerable<IResults> resultSet)
    {
        vibrationSettings = vs;
        results = resultSet;
    }

    public string CreateListViewTitle()
    {
        // At least one non-null result is required, since firstResult's ChannelIndex is read below
        // without a check.
        IResults firstResult = results.WhereNotNull().FirstOrDefault();
        System.Collections.Generic.IEnumerable<ScopeChannelIndex> resultsChannelIndex = results.WhereNotNull().Select(a => a.ChannelIndex);

        // Indexes with no tag number in the configuration are dropped before display channels are
        // matched.
        System.Collections.Generic.List<ChannelTagNumber> channels = resultsChannelIndex.Select(a => ChannelIndexesNamesAndNumbers.GetChannelTagNumber(a, vibrationSettings.ChannelsConfiguration)).WhereNotNull().ToList();
        // Display channels whose number belongs to none of the results are left out, so the name
        // reflects only the channels actually present.
        System.Collections.Generic.List<DisplayChannel> displayChannels = vibrationSettings.DisplayChannels.Where(a => channels.Contains(a.ChannelNumber)).ToList();

        return vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(firstResult.ChannelIndex, vibrationSettings.CurrentDisplayMode, displayChannels,false);
    }

    public string CreateTooltipHeader()
    {
        IResults firstResult = results.WhereNotNull().FirstOrDefault();
        System.Collections.Generic.IEnumerable<ScopeChannelIndex> resultsChannelIndex = results.WhereNotNull().Select(a => a.ChannelIndex);

        System.Collections.Generic.List<ChannelTagNumber> channels = resultsChannelIndex.Select(a => ChannelIndexesNamesAndNumbers.GetChannelTagNumber(a, vibrationSettings.ChannelsConfiguration)).WhereNotNull().ToList();
        System.Collections.Generic.List<DisplayChannel> displayChannels = vibrationSettings.DisplayChannels.Where(a => channels.Contains(a.ChannelNumber)).ToList();

        return vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetChannelDisplayNameForResults(firstResult.ChannelIndex, vibrationSettings.CurrentDisplayMode, displayChannels,true);
    }
}
