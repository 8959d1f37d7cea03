/*
 * A sealed variant of the shared balancing plug-in that narrows which intelligent probes are
 * accepted and starts from the M156Prop configuration when nothing has been chosen yet.
 */
using System.Text;
using QuavoRix;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing;

/// <summary>
///     Provides customised functionality for the propshaft balancing plug-in.
/// </summary>
internal sealed class BalanceInterplayPlugIn : BaseBalancePlugIn
{
    private bool mOp;
    private bool mRight;

    /// <summary>
    /// Passes the descriptor and converter property straight to the base, then fills
    /// AllowedIntelligentProbes with eight probe groups in a fixed order, the first two of which
    /// allow two probes each.
    /// </summary>
    public BalanceInterplayPlugIn(IHellCatPlugInDescriptor pd, Property<IConverter> p)
        : base(pd, p) =>
        AllowedIntelligentProbes = new AllowedIntelligentProbes([VelbebexConnectProbe.VhmPlus, VelbebexConnectProbe.qdIepeBnc], [VelbebexConnectProbe.Hs4Plus, VelbebexConnectProbe.qdIepeBnc], [VelbebexConnectProbe.M4PropShaftP156OptiPlusProbe],
            [VelbebexConnectProbe.VhmPlus], [VelbebexConnectProbe.M4PropShaftP156OptiPlusProbe], [VelbebexConnectProbe.M4PropShaftP156OptiPlusProbe],
            [VelbebexConnectProbe.M4PropShaftP156OptiPlusProbe], [VelbebexConnectProbe.M4PropShaftP156OptiPlusProbe]);

    /// <summary>
    /// The base falls back to this when it opens the selection menu and no analyser config exists
    /// yet.
    /// </summary>
    protected override IBalanceConfig DefaultBalanceConfiguration => StandardBalancingConfigurations.M156Prop;

    /// <summary>
    /// Loaded once per type, from the application resources, when the class is first initialised.
    /// </summary>
    private static readonly string AcceptSelection = (AppResources.GetString("Strobe.Prompt.AcceptSelection", true, false));
}
