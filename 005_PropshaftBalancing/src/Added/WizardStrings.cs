namespace PropshaftBalancing.Wizard.Utils;

/// <summary>Names the setup wizard looks up: its pictures, the OEM feature and its title.</summary>
internal static class Strings
{
    /// <summary>The logo at the top of the wizard (an image resource).</summary>
    public const string PillarLogTranspa = "PillarLogTranspa";

    /// <summary>The wizard's window icon (an icon resource).</summary>
    public const string IDI_PillarIcon = "IDI_PillarIcon";

    /// <summary>The feature naming the OEM of this installation.</summary>
    public const string OEM = "OEM";

    /// <summary>The wizard's title.</summary>
    public const string balancerWizardTitle = "Propshaft Balancing Setup";
}
