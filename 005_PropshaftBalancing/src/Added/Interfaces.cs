using System;
using System.Windows.Forms;
using BrivaVik.Signals;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Config.Interfaces;
using Velbebex.Devices;

namespace PropshaftBalancing
{
    /// <summary>A plug-in that tells its listeners when the scope it measures with changes.</summary>
    public interface IConverterChanged
    {
        /// <summary>Raised with the new scope (null when none); a listener added is told the current scope at once.</summary>
        event Action<IConverter?> ConverterChanged;
    }

    /// <summary>
    /// A way of choosing the balancing configuration: the OEM menu of categories or the configuration editor.
    /// </summary>
    public interface BalanceSelectionStrategy
    {
        /// <summary>The configuration chosen (or the one the selection started from).</summary>
        IBalanceConfig Config { get; }

        /// <summary>
        /// Shows the selection: OK when a configuration was chosen, Yes to edit <see cref="Config"/> in the
        /// configuration editor, Cancel otherwise.
        /// </summary>
        DialogResult ShowUi(IWin32Window owner);

        /// <summary>Closes the selection without a choice.</summary>
        void Cancel();
    }

    /// <summary>An analyser that shows the vibration signal it analyses.</summary>
    public interface IHasVibrationSignal
    {
        SignalF? VibrationSignal { get; }
    }

    /// <summary>An analyser that shows the strobe signal it measures the phase against.</summary>
    public interface IHasStrobeSignal
    {
        SignalF? StrobeSignal { get; }
    }

    /// <summary>A configuration with an angle the weight should be placed at and the tolerance round it, in degrees.</summary>
    public interface IHasDesiredDegrees
    {
        double DesiredDegrees { get; }

        double Tolerance { get; }
    }
}

namespace PropshaftBalancing.Analyser.Common
{
    /// <summary>An analyser that measures the phase of the imbalance against a strobe.</summary>
    public interface IStrobeBalanceAnalyser : IBalanceAnalyser
    {
    }

    /// <summary>An analyser that balances two planes against one strobe.</summary>
    public interface IDualStrobeBalanceAnalyser : IStrobeBalanceAnalyser
    {
        /// <summary>The angle the correction weight of the first plane goes at, in degrees.</summary>
        double DegreesDesired { get; }
    }
}

namespace PropshaftBalancing.Config.Interfaces
{
    /// <summary>Configuration of balancing with two weights under a jubilee clip.</summary>
    public interface IJubileeWeightBalanceConfig : IBalanceConfig
    {
    }

    /// <summary>Configuration of balancing without a strobe: the phase comes from three trial runs.</summary>
    public interface INoPhaseBalanceConfig : IBalanceConfig
    {
    }
}
