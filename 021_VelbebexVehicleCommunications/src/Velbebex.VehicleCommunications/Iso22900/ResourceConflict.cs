using System.Linq;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Detailed information about resource locks of another PDU API instance.
/// <para/>
/// ISO22900-2:2018 sec. 5.2.2.7.5.2
/// </summary>
public class ResourceConflict
{
    private readonly Module _conflictingModule;
    private readonly uint _conflictingResourceId;

    internal ResourceConflict(IEnumerable<Module> modules, RangePair rawConflict)
    {
        // The pair's minimum carries the module's resource ID; Single throws unless exactly one
        // module matches, so an empty list or duplicate IDs fail construction.
        _conflictingModule = modules.Single((module) => module.Information.GetResourceId() == rawConflict.GetMinimum());
        // The pair's maximum carries the conflicting resource ID.
        _conflictingResourceId = rawConflict.GetMaximum();
    }

    /// <summary>
    /// Module that has the resource conflict.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.7.5.3
    /// </summary>
    public Module ConflictingModule => _conflictingModule;

    /// <summary>
    /// Resource ID that has the resource conflict.
    /// <para/>
    /// ISO22900-2:2018 sec. 5.2.2.7.5.4
    /// </summary>
    public uint ConflictingResourceId => _conflictingResourceId;
}
