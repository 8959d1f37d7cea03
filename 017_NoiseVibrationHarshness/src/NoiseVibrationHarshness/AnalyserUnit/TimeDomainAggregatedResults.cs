/*
 * Merges several single-channel time-domain results into one by applying a supplied multi-signal
 * operation to their signals once at construction, while the label is rebuilt on each read from
 * all the source results.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;
using BrivaVik.Signals;
using System.Collections.Generic;
using System.Linq;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class TimeDomainAggregatedResults : ITimeDomainResults
    {
        private readonly VibrationSettings vibrationSettings;
        private readonly IEnumerable<TimeDomainResults> results;

        public TimeDomainAggregatedResults(IMultiSignalMathOperation mathOperation,
            IEnumerable<TimeDomainResults> results,
            VibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            this.results = results;
            // Materialising once avoids enumerating a lazy sequence twice here; the stored field
            // still holds the original sequence, which the label enumerates again later.
            TimeDomainResults[] array = this.results as TimeDomainResults[] ?? this.results.ToArray();
            this.Data = mathOperation.PerformMath(array.Select(_ => _.Data).WhereNotNull());
            // With no results, ChannelIndex keeps its default value.
            TimeDomainResults? timeDomainResults = array.FirstOrDefault();
            if (timeDomainResults != null)
                this.ChannelIndex = timeDomainResults.ChannelIndex;
        }

        /// <inheritdoc />
        public string Label => new ResultsNameFormatter(this.vibrationSettings, this.results)
            .CreateListViewTitle();

        public Signal Data { get; private set; }

        /// <inheritdoc />
        public ScopeChannelIndex ChannelIndex { get; private set; }
    }
}
