/*
 * Tracks which intelligent probes each oscilloscope channel accepts, plus one shared set of probes
 * accepted on every channel. Each channel slot holds either a list of permitted probes or null,
 * and null means any probe is accepted. The constructor fills every slot with a list copied from
 * its argument or from the four test-lead probes, so null only comes from AllowAnyProbeOn… or
 * SetAllowedProbesForChannel. ProbeAllowedForChannel and GetAllowedChannelIndex check the shared
 * set and then the channel's list. GetAllowedProbeListAsDisplayString turns the same data into
 * localized text.
 */
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace MelnoZa.Common
{
    public class AllowedIntelligentProbes
    {
        /// <summary>
        /// The four test-lead probes, built once by the static constructor; it serves as the
        /// default channel list and as the group that display text collapses into one entry.
        /// </summary>
        private static readonly ReadOnlyCollection<VelbebexConnectProbe> allTestLeadVelbebexConnectProbes;

        static AllowedIntelligentProbes()
        {
            allTestLeadVelbebexConnectProbes = new List<VelbebexConnectProbe>
            {
                VelbebexConnectProbe.IsolatedTestLead,
                VelbebexConnectProbe.MilitaryTestLead,
                VelbebexConnectProbe.HighVoltageTestLead,
                VelbebexConnectProbe.IsolatedTestLead2
            }.AsReadOnly();
        }

        /// <summary>
        /// Indexed by casting ScopeChannelIndex to int; a null slot means the channel is
        /// unrestricted, while an empty list accepts only an absent probe or NoProbe.
        /// </summary>
        private readonly List<VelbebexConnectProbe>?[] allowedConnectProbesPerChannel = new List<VelbebexConnectProbe>?[(int)ScopeChannelIndex.MaxChannels];

        /// <summary>
        /// Probes accepted on every channel regardless of that channel's list; it is consulted
        /// before the per-channel list.
        /// </summary>
        private readonly HashSet<VelbebexConnectProbe> allowProbesForAnyChannel = new();

        /// <param name="channelA">A list of <see cref="VelbebexConnectProbe"/> allowed on channel A. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelB">A list of <see cref="VelbebexConnectProbe"/> allowed on channel B. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelC">A list of <see cref="VelbebexConnectProbe"/> allowed on channel C. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelD">A list of <see cref="VelbebexConnectProbe"/> allowed on channel D. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelE">A list of <see cref="VelbebexConnectProbe"/> allowed on channel E. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelF">A list of <see cref="VelbebexConnectProbe"/> allowed on channel F. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelG">A list of <see cref="VelbebexConnectProbe"/> allowed on channel G. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        /// <param name="channelH">A list of <see cref="VelbebexConnectProbe"/> allowed on channel H. <see langword="null"/> means to permit the test lead probes. <see langword="empty"/> means to permit no probes.</param>
        public AllowedIntelligentProbes(IEnumerable<VelbebexConnectProbe>? channelA = null, IEnumerable<VelbebexConnectProbe>? channelB = null, IEnumerable<VelbebexConnectProbe>? channelC = null, IEnumerable<VelbebexConnectProbe>? channelD = null, IEnumerable<VelbebexConnectProbe>? channelE = null, IEnumerable<VelbebexConnectProbe>? channelF = null, IEnumerable<VelbebexConnectProbe>? channelG = null, IEnumerable<VelbebexConnectProbe>? channelH = null)
        {
            // A null argument gives the test-lead list, not an unrestricted slot; ToList stores a
            // new list, so the shared static collection is never mutated through a slot.
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelA] = (channelA ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelB] = (channelB ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelC] = (channelC ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelD] = (channelD ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelE] = (channelE ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelF] = (channelF ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelG] = (channelG ?? AllTestLeadVelbebexConnectProbes).ToList();
            allowedConnectProbesPerChannel[(int)ScopeChannelIndex.ChannelH] = (channelH ?? AllTestLeadVelbebexConnectProbes).ToList();
        }

        public static ReadOnlyCollection<VelbebexConnectProbe> AllTestLeadVelbebexConnectProbes => allTestLeadVelbebexConnectProbes;

        /// <summary>
        /// Null entries are skipped and the set ignores duplicates, so repeating a probe has no
        /// further effect.
        /// </summary>
        public void AllowProbesOnAnyChannel(params VelbebexConnectProbe?[] probes)
        {
            foreach (var connectProbe in probes)
            {
                if (connectProbe == null)
                {
                    continue;
                }

                allowProbesForAnyChannel.Add(connectProbe.Value);
            }
        }

        public void StopAllowingProbeOnAnyChannel(VelbebexConnectProbe velbebexConnect)
        {
            allowProbesForAnyChannel.Remove(velbebexConnect);
        }

        /// <summary>
        /// An out-of-range index is reported as unrestricted instead of throwing.
        /// </summary>
        public bool AllProbesAllowedForChannel(int channelIndex)
        {
            if (channelIndex < 0 || channelIndex >= allowedConnectProbesPerChannel.Length)
            {
                return true;
            }

            return allowedConnectProbesPerChannel[channelIndex] == null;
        }

        public bool ProbeAllowedForChannel(int channelIndex, VelbebexConnectProbe? probe)
        {
            // The index is not range-checked here, so callers must pass a valid channel.
            List<VelbebexConnectProbe>? allowedProbes = allowedConnectProbesPerChannel[channelIndex];

            // An absent probe or NoProbe is accepted on any channel, as is every probe on an
            // unrestricted channel.
            if (probe == null || probe == VelbebexConnectProbe.NoProbe || allowedProbes == null)
            {
                return true;
            }

            if (allowProbesForAnyChannel.Contains(probe.Value))
            {
                return true;
            }

            return allowedProbes.Any((VelbebexConnectProbe p) => p == probe);
        }

        public void AllowProbeOnChannel(int channelIndex, VelbebexConnectProbe probe)
        {
            List<VelbebexConnectProbe>? list = allowedConnectProbesPerChannel[channelIndex];
            // An unrestricted channel is left null because it already accepts the probe; an
            // existing entry is not added twice.
            if (list != null && !list.Contains(probe))
            {
                list.Add(probe);
            }
        }

        public void AllowAnyProbeOnChannelA()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelA);
        }

        public void AllowAnyProbeOnChannelB()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelB);
        }

        public void AllowAnyProbeOnChannelC()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelC);
        }

        public void AllowAnyProbeOnChannelD()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelD);
        }

        public void AllowAnyProbeOnChannelE()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelE);
        }

        public void AllowAnyProbeOnChannelF()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelF);
        }

        public void AllowAnyProbeOnChannelG()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelG);
        }

        public void AllowAnyProbeOnChannelH()
        {
            AllowAnyProbeOnChannel((int)ScopeChannelIndex.ChannelH);
        }

        /// <summary>
        /// Every slot becomes a one-item list holding NoProbe, so afterwards a channel accepts only
        /// an absent probe, NoProbe, or a probe in the shared set.
        /// </summary>
        public void SetAllowedProbesForAllChannelsToNoProbe()
        {
            for (int i = 0; i < allowedConnectProbesPerChannel.Length; i++)
            {
                allowedConnectProbesPerChannel[i] = new List<VelbebexConnectProbe>
                {
                    VelbebexConnectProbe.NoProbe
                };
            }
        }

        public IEnumerable<ScopeChannelIndex> GetAllowedChannelIndex(VelbebexConnectProbe probe, IConverter? converter = null)
        {
            var allowedChannelIndex = new List<ScopeChannelIndex>();
            // A converter limits the scan to its own channel count, which must not exceed the slot
            // array's length.
            var numberOfChannels = converter != null
                ? converter.Channel.Count
                : allowedConnectProbesPerChannel.Length;
            for (var i = 0; i < numberOfChannels; i++)
            {
                var allowedConnectProbes = allowedConnectProbesPerChannel[i];

                // This test does not depend on i, so a probe in the shared set yields every index
                // from 0 to numberOfChannels - 1.
                if (allowProbesForAnyChannel.Contains(probe))
                {
                    allowedChannelIndex.Add((ScopeChannelIndex)i);
                    continue;
                }

                if (allowedConnectProbes == null || allowedConnectProbes.Contains(probe))
                {
                    allowedChannelIndex.Add((ScopeChannelIndex)i);
                    continue;
                }
            }

            return allowedChannelIndex;
        }

        public string GetAllowedProbeListAsDisplayString(ScopeChannelIndex channelIndex, IAppResourceProvider resources)
        {
            // An unrestricted slot becomes an empty list; otherwise the stored list is copied so
            // the AddRange below does not change it.
            var allowedConnectProbesOnChannel = allowedConnectProbesPerChannel[(int)channelIndex] == null
                ? new List<VelbebexConnectProbe>()
                : allowedConnectProbesPerChannel[(int)channelIndex].ToList();

            // A channel limited to NoProbe shows only the shared probes, or the default text when
            // the shared set is empty.
            if (allowedConnectProbesOnChannel == null ||
                allowedConnectProbesOnChannel.Count == 1 && allowedConnectProbesOnChannel[0] == VelbebexConnectProbe.NoProbe)
            {
                if (allowProbesForAnyChannel.Count == 0)
                {
                    return AppResources.GetString("DefaultChannelAllowedProbes", true, false);
                }

                allowedConnectProbesOnChannel = allowProbesForAnyChannel.ToList();
            }
            else
            {
                // For an unrestricted channel the list was empty, so only the shared probes are
                // listed.
                allowedConnectProbesOnChannel.AddRange(allowProbesForAnyChannel);
            }

            var allowedProbeList = new List<string>();
            var allowedProbeListWithoutPrefix = new List<string>();
            // When all four test leads are present they are shown as one "Common.TestLeads" entry
            // and removed from the list so they are not also listed one by one.
            if (IsAllTestLeadProbesSupported(allowedConnectProbesOnChannel))
            {
                var probesStr = resources.GetString(ResourceBundles.Application, "Common.TestLeads", true);
                if (probesStr != null)
                {
                    allowedProbeListWithoutPrefix.Add(RemoveCommon(probesStr));
                    allowedProbeList.Add(probesStr);
                }

                allowedConnectProbesOnChannel =
                    allowedConnectProbesOnChannel.Where(item => !AllTestLeadVelbebexConnectProbes.Contains(item)).ToList();
            }

            foreach (var probe in allowedConnectProbesOnChannel)
            {
                // nameof(probe) is the literal "probe", so the key reads like
                // "probe_HighVoltageTestLead"; a probe without a resource is left out of the text.
                var resUri = $"{nameof(probe)}_{probe}";

                var result = resources.GetString(ResourceBundles.Application, resUri, true);

                if (result != null)
                {
                    allowedProbeListWithoutPrefix.Add(RemoveCommon(result));
                    allowedProbeList.Add(result);
                }
            }

            // The format string receives two arguments, the full names and the same names passed
            // through RemoveCommon; Distinct drops repeats caused by shared probes that also
            // appear in the channel list.
            return string.Format(CultureInfo.InvariantCulture, AppResources.GetString("AllowedProbesOnScope", true, false),
                string.Join(", ", allowedProbeList.Distinct()), string.Join(", ", allowedProbeListWithoutPrefix.Distinct()));
        }

        public void SetAllowedProbesForChannel(ScopeChannelIndex channelIndex,
            IEnumerable<VelbebexConnectProbe>? allowedConnectProbes)
        {
            // A negative index is ignored; unlike the constructor, a null list here makes the
            // channel unrestricted.
            if ((int)channelIndex < 0)
            {
                return;
            }

            allowedConnectProbesPerChannel[(int)channelIndex] =
                allowedConnectProbes != null ? allowedConnectProbes.ToList() : null;
        }

        /// <summary>
        /// Takes the text before the first whitespace, appends ": " and deletes every occurrence of
        /// that string; for an empty input the first token is empty, so every ": " is removed.
        /// </summary>
        private static string RemoveCommon(string str)
        {
            var begin = str.Split().FirstOrDefault() + ": ";

            return str.Replace(begin, string.Empty);
        }

        private static bool IsAllTestLeadProbesSupported(IEnumerable<VelbebexConnectProbe> allowedConnectProbesOnChannel)
        {
            if (allowedConnectProbesOnChannel == null)
            {
                return false;
            }

            // Intersect yields distinct items, so duplicates cannot inflate the count; it equals
            // four only when each test-lead probe is present.
            return allowedConnectProbesOnChannel.Intersect(AllTestLeadVelbebexConnectProbes).Count() == AllTestLeadVelbebexConnectProbes.Count;
        }

        /// <summary>
        /// Setting the slot to null makes ProbeAllowedForChannel accept every probe and
        /// AllProbesAllowedForChannel return true for this channel.
        /// </summary>
        private void AllowAnyProbeOnChannel(int channelIndex)
        {
            allowedConnectProbesPerChannel[channelIndex] = null;
        }
    }
}
