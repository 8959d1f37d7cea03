/*
 * Holds two lists of advanced ISO 15765 configurations, plain and WWH-OBD. Both start empty, so a
 * fresh instance never returns null from its getters. The setters replace the whole list, and
 * assigning null would make the getter return null.
 */
using System.Collections.Generic;
using Velbebex.Automotive.Configuration.Iso15765.JsonSerializable;

namespace Velbebex.Automotive.Configuration;

public class JsonSerializableAdvancedConfiguration
{
    private List<Iso15765AdvancedConfiguration> _iso15765Configurations = new();
    private List<WwhObdIso15765AdvancedConfiguration> _wwhObdIso15765Configurations = new();

    public List<Iso15765AdvancedConfiguration> Iso15765Configurations
    {
        get { return _iso15765Configurations; }
        set { _iso15765Configurations = value; }
    }

    public List<WwhObdIso15765AdvancedConfiguration> WwhObdIso15765Configurations
    {
        get { return _wwhObdIso15765Configurations; }
        set { _wwhObdIso15765Configurations = value; }
    }
}
