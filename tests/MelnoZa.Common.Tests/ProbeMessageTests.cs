using System;
using System.Threading;
using QuavoRix;
using Velbebex;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.Resources;
using Velbebex.Resources;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Jobs H2/H3: a test whose probes do not suit the scope's tells which channel holds an unsupported probe and which probes it allows there.
    public class ProbeMessageTests
    {
        /// <summary>A plug-in that allows on channel A what the propshaft test allows there.</summary>
        private sealed class PlugIn : HellCatPlugIn
        {
            public PlugIn()
                : base(null, new Property<IConverter>(() => null, _ => { })) =>
                AllowedIntelligentProbes = new AllowedIntelligentProbes(new[] { VelbebexConnectProbe.VhmPlus, VelbebexConnectProbe.qdIepeBnc });
        }

        [Fact]
        public void ProbeNotAllowedOnChannelANamesTheChannelAndTheProbesAllowedThere()
        {
            // Registered so the message strings can be looked up.
            SimpleIoC.RegisterSingleton<IAppResourceProvider, AppResourceProvider>();
            // Set before the scope opens and cleared once the probe shows, so a later scope sees
            // no probe.
            Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", "A:33");
            using var scope = new PS4000A();
            var opening = scope.BeginOpen();
            Assert.True(SpinWait.SpinUntil(() => opening.IsCompleted, 10000), "the scope did not open");
            scope.EndOpen(opening);
            // Probe statuses arrive after the open; the null checks cover the time before any
            // status exists.
            Assert.True(SpinWait.SpinUntil(() => scope.GetChannelProbeStatuses()?[0]?.IsConnected == true, 10000), "the scope reported no probe on channel A");
            Environment.SetEnvironmentVariable("SCOPE_STUB_PROBES", null);
            using var plugIn = new PlugIn();

            string message = plugIn.GetIntelligentProbeErrorMessage(scope.GetChannelProbeStatuses(), "Propshaft Balancing", scope);

            // Contains, not Equal: the message may hold more lines than this one.
            Assert.Contains($"Probe not supported on channel {ScopeChannelIndex.ChannelA.GetChannelName()}: only VHM+ probe, Velbebex BNC+ accelerometer can be used there.", message);
        }
    }
}
