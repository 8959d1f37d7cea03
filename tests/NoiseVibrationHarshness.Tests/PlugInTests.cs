using System.Linq;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class PlugInTests
    {
        private readonly Host host;

        public PlugInTests(Host host) => this.host = host;

        // N1: the host finds the plug-in in its features list and opens it: condition, settings, record and analyse, channel setup.
        [Fact]
        public void N01_TheHostOpensThePlugInWithItsFourTabs()
        {
            var plugIn = host.OpenPlugIn();

            var pages = host.Ui(() => Host.All(plugIn).OfType<TabControl>().First().TabPages.Cast<TabPage>().ToArray());
            Assert.Equal(4, pages.Length);
            Assert.All(pages, p => Assert.False(string.IsNullOrEmpty(p.Text)));
            Assert.Contains(pages, p => host.Ui(() => Host.All(p).Any(c => c.GetType().Name == "VibrationView")));
            Assert.Contains(pages, p => host.Ui(() => Host.All(p).OfType<ChannelOptions>().Any()));
        }
    }
}
