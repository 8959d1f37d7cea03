using System.IO;
using System.Text;
using MelnoZa.Common.License;
using MelnoZa.Common.Security;
using Velbebex.Devices;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H15: the licence state of a device and features; the licence stays in force.
    public class LicensingTests
    {
        private static FeaturesLookup Features()
        {
            // An empty feature list, so no plug-in is named in the features.
            var xml = "<Velbebex><Features></Features></Velbebex>";
            return new FeaturesLookup(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null);
        }

        [Fact]
        public void DeviceWithoutTheNvhLicenceIsRefused()
        {
            var device = new Mock4000A();

            // This call returns the state without prompting for a key, so nothing waits for input.
            LicenseState state = Licensing.GetLicenseStateWithoutPromptForKey(device, LicensePlugInNames.Nvh, Features());

            Assert.Equal(LicenseState.Unlicensed, state);
            // Unlicensed carries no permission flag at all.
            Assert.False(state.HasAnyPermission());
        }

        [Fact]
        public void DeviceHoldingTheNvhLicenceIsLicensed()
        {
            var device = new Mock4000A { NvhEnabled = true };

            LicenseState state = Licensing.GetLicenseStateWithoutPromptForKey(device, LicensePlugInNames.Nvh, Features());

            Assert.True(state.HasFlag(LicenseState.Licensed));
        }

        [Fact]
        public void PlugInTheFeaturesDoNotNameNeedsAKey()
        {
            LicenseState state = Licensing.GetLicenseStateWithoutPromptForKey(new Mock4000A(), LicensePlugInNames.PropshaftBalancing, Features());

            // A plug-in missing from the features asks for a key rather than being refused
            // outright.
            Assert.Equal(LicenseState.NeedsKey, state);
            Assert.False(state.HasFlag(LicenseState.Licensed));
        }

        [Fact]
        public void PasswordPromptRefusesAWrongKey()
        {
            var licensing = new Licensing(new Mock4000A(), () => null, Features());

            Assert.False(licensing.ValidatePassword("AAAA-BBBB-CCCC-DDDD"));
            // An empty key is refused just like a wrong one.
            Assert.False(licensing.ValidatePassword(string.Empty));
        }
    }
}
