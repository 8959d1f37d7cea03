using System.Diagnostics.CodeAnalysis;
using Velbebex.Common;
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices.Triggers
{
    /// <summary>
    /// Trigger source that means "no trigger at all."
    /// </summary>
    public class NoTriggerTriggerSource : ITriggerSource
    {
        /// <summary>
        /// Fixed name; this source holds no other state to configure.
        /// </summary>
        public string Name => "None";
    }
}
