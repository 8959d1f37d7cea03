/*
 * Declares a source that holds a settable current probe and can look up built-in probes by name.
 */
using BrivaVik.Ranges;

namespace Velbebex.Devices.Probes
{
    public interface IProbeSource
    {
        #region Public Properties

        IProbe Probe { get; set; }

        #endregion Public Properties


        #region Public Methods

        IProbe GetBuiltInProbe(string name);

        #endregion Public Methods
    }
}
