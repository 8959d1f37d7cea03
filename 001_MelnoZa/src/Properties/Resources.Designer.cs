// Hand-written in the form of a designer class: the host's strings (Resources.resx), reached as
// MelnoZa.Properties.Resources and, through the subclass below, as HellCat.Properties.Resources.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace MelnoZa.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        protected Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("MelnoZa.Properties.Resources", typeof(Resources).Assembly);

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture { get; set; }

        private static string Get(string name) => ResourceManager.GetString(name, Culture);

        internal static string LocalizedString003() => Get("LocalizedString003");
        internal static string LocalizedString006() => Get("LocalizedString006");
        internal static string LocalizedString007() => Get("LocalizedString007");
        internal static string LocalizedString010() => Get("LocalizedString010");
        internal static string LocalizedString012() => Get("LocalizedString012");
        internal static string LocalizedString014() => Get("LocalizedString014");
        internal static string LocalizedString016() => Get("LocalizedString016");
        internal static string LocalizedString017() => Get("LocalizedString017");
        internal static string LocalizedString018() => Get("LocalizedString018");
        internal static string LocalizedString020() => Get("LocalizedString020");
        internal static string LocalizedString021() => Get("LocalizedString021");
        internal static string LocalizedString024() => Get("LocalizedString024");
        internal static string LocalizedString025() => Get("LocalizedString025");
        internal static string LocalizedString026() => Get("LocalizedString026");
        internal static string LocalizedString027() => Get("LocalizedString027");
        internal static string LocalizedString028() => Get("LocalizedString028");
        internal static string LocalizedString029() => Get("LocalizedString029");
        internal static string LocalizedString030() => Get("LocalizedString030");
        internal static string LocalizedString031() => Get("LocalizedString031");
        internal static string LocalizedString032() => Get("LocalizedString032");
        internal static string LocalizedString033() => Get("LocalizedString033");
        internal static string LocalizedString034() => Get("LocalizedString034");
        internal static string LocalizedString036() => Get("LocalizedString036");
        internal static string LocalizedString037() => Get("LocalizedString037");
        internal static string LocalizedString038() => Get("LocalizedString038");
        internal static string LocalizedString039() => Get("LocalizedString039");
        internal static string LocalizedString040() => Get("LocalizedString040");
        internal static string LocalizedString044() => Get("LocalizedString044");
        internal static string LocalizedString045() => Get("LocalizedString045");
        internal static string LocalizedString047() => Get("LocalizedString047");
        internal static string LocalizedString051() => Get("LocalizedString051");
        internal static string LocalizedString052() => Get("LocalizedString052");
        internal static string LocalizedString054() => Get("LocalizedString054");
        internal static string LocalizedString055() => Get("LocalizedString055");
        internal static string LocalizedString056() => Get("LocalizedString056");
        internal static string LocalizedString057() => Get("LocalizedString057");
        internal static string LocalizedString058() => Get("LocalizedString058");
        internal static string LocalizedString059() => Get("LocalizedString059");
        internal static string LocalizedString060() => Get("LocalizedString060");
        internal static string LocalizedString061() => Get("LocalizedString061");
        internal static string LocalizedString062() => Get("LocalizedString062");
        internal static string LocalizedString063() => Get("LocalizedString063");
        internal static string LocalizedString064() => Get("LocalizedString064");
        internal static string LocalizedString066() => Get("LocalizedString066");
        internal static string LocalizedString067() => Get("LocalizedString067");
        internal static string LocalizedString068() => Get("LocalizedString068");
        internal static string LocalizedString069() => Get("LocalizedString069");
        internal static string LocalizedString071() => Get("LocalizedString071");
        internal static string LocalizedString072() => Get("LocalizedString072");
        internal static string LocalizedString074() => Get("LocalizedString074");
        internal static string LocalizedString076() => Get("LocalizedString076");
        internal static string LocalizedString078() => Get("LocalizedString078");
        internal static string LocalizedString079() => Get("LocalizedString079");
        internal static string LocalizedString081() => Get("LocalizedString081");
        internal static string LocalizedString085() => Get("LocalizedString085");
        internal static string LocalizedString096() => Get("LocalizedString096");
        internal static string LocalizedString097() => Get("LocalizedString097");
        internal static string LocalizedString099() => Get("LocalizedString099");
        internal static string LocalizedString101() => Get("LocalizedString101");
        internal static string LocalizedString102() => Get("LocalizedString102");
        internal static string LocalizedString103() => Get("LocalizedString103");
        internal static string LocalizedString104() => Get("LocalizedString104");
        internal static string LocalizedString110() => Get("LocalizedString110");
        internal static string LocalizedString111() => Get("LocalizedString111");
        internal static string LocalizedString112() => Get("LocalizedString112");
        internal static string LocalizedString119() => Get("LocalizedString119");
        internal static string LocalizedString120() => Get("LocalizedString120");
        internal static string LocalizedString122() => Get("LocalizedString122");
        internal static string LocalizedString123() => Get("LocalizedString123");
        internal static string LocalizedString126() => Get("LocalizedString126");
        internal static string LocalizedString131() => Get("LocalizedString131");
        internal static string LocalizedString132() => Get("LocalizedString132");
        internal static string LocalizedString135() => Get("LocalizedString135");
        internal static string LocalizedString141() => Get("LocalizedString141");
        internal static string LocalizedString144() => Get("LocalizedString144");
        internal static string LocalizedString145() => Get("LocalizedString145");
        internal static string LocalizedString146() => Get("LocalizedString146");
        internal static string LocalizedString147() => Get("LocalizedString147");
        internal static string LocalizedString156() => Get("LocalizedString156");
        internal static string LocalizedString160() => Get("LocalizedString160");
        internal static string LocalizedString164() => Get("LocalizedString164");

        internal static string ErrorOccurs => Get("ErrorOccurs");
        internal static string CantDeleteFile => Get("CantDeleteFile");
        internal static string SM_Wifi => Get("SM_Wifi");
        internal static string SM_Bluetooth => Get("SM_Bluetooth");
        internal static string SM_Usb => Get("SM_Usb");
        internal static string GTC_Wifi => Get("GTC_Wifi");
        internal static string GTC_Bluetooth => Get("GTC_Bluetooth");
        internal static string GTC_Usb => Get("GTC_Usb");
        internal static string XSM_Usb => Get("XSM_Usb");
        internal static string CF_Wifi => Get("CF_Wifi");
        internal static string SMTP_Wifi => Get("SMTP_Wifi");
        internal static string SMTP_Bluetooth => Get("SMTP_Bluetooth");
        internal static string GTM_Wifi => Get("GTM_Wifi");
        internal static string GTM_Bluetooth => Get("GTM_Bluetooth");
        internal static string XSMTP_Usb => Get("XSMTP_Usb");
        internal static string WhiteLabelProductCapability => Get("WhiteLabelProductCapability");
        internal static string ScopeProductTypes => Get("ScopeProductTypes");
        internal static string MainForm_SaveFileNoPlugin_NotApplicablePlugin => Get("MainForm_SaveFileNoPlugin_NotApplicablePlugin");
        internal static string NoExportToFile_NotApplicablePlugin => Get("NoExportToFile_NotApplicablePlugin");
        internal static string MainForm_SavePdDataFile_Could_not_create_directory_ => Get("MainForm_SavePdDataFile_Could_not_create_directory_");

        internal static class DiagnosystemStrings
        {
            internal static string masFPlContFin => Get("DiagnosystemStrings.masFPlContFin");
        }
    }
}

namespace HellCat.Properties
{
    /// <summary>The host's strings under their original namespace.</summary>
    internal sealed class Resources : MelnoZa.Properties.Resources
    {
        private Resources()
        {
        }
    }
}
