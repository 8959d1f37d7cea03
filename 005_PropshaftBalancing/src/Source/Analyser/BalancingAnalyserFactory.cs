/*
 * Builds a balance analyser from a configuration. A calibration wrapper is first unwrapped to its
 * inner strobe config, and the weight placement is chosen from that inner config's placement
 * interface. The analyser kind is then chosen from the original configuration's type. Dual-nut
 * configs also get a second nut placement built from their second-position settings. Any unmatched
 * placement or analyser type throws ArgumentException.
 */
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.WeightPlacement;
using System;

namespace PropshaftBalancing.Analyser
{

	public static class BalancingAnalyserFactory
	{

		public static IBalanceAnalyser Create(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi,IBalanceConfig configuration)
		{
			
			ArgumentNullException.ThrowIfNull(configuration);
			// Only the placement switch uses the unwrapped config; the branches below still test
			// and pass the original object, so a CalibrateConfig reaches StrobeBalanceAnalyser as
			// the wrapper itself.
			IBalanceConfig b = configuration is CalibrateConfig cc ? cc.ToIStrobeBalanceConfig() : configuration;


			// The arms are tested in order, so a config that implements more than one placement
			// interface gets the first match, with nut placement ahead of free weight.
			IWeightPlacement wp =b switch
			{
				INutPlacementBalanceConfig nwp => new NutWeightPlacement(nwp),
				IFreeWeightBalanceConfig nwp => new FreeWeightPlacement(nwp),
				IJubileeWeightBalanceConfig _ => new JubileeWeightPlacement(b),
				_ => throw new ArgumentException("Invalid Weight Placement Configuration","configuration")
			};
			

			// This test runs before the general strobe test, so a dual config never reaches the
			// single-placement branch.
			if (configuration is DualNutStrobeBalancingConfig dual)
			{
				NutWeightPlacement nwp2 = new NutWeightPlacement(dual.AvailableWeights, dual.NumberOfPositions2, dual.NumberingDirection2, dual.StartNumber2, dual.TrialWeight, dual.SplitWeights, dual.MaxNumberOfNutsToStack,dual);
				return DualStrobeBalanceAnalyser.CreateInstance(invokeOnUiThreadFunction, balanceUi, configuration, wp,nwp2);

			}
			else if (configuration is IStrobeBalanceConfig)
			{
				return StrobeBalanceAnalyser.CreateInstance(invokeOnUiThreadFunction, balanceUi, configuration,wp);
			}
			else if (configuration is INoPhaseBalanceConfig)
			{
				return NoPhaseBalanceAnalyser.CreateInstance(invokeOnUiThreadFunction, balanceUi, configuration,wp);
			}
			else
			{
				throw new ArgumentException("Invalid configuration object.","configuration");
			}
		}
	}
}
