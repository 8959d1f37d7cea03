/*
 * Provides preset balancing configurations as static properties. GMFlange fills a
 * NutNoPhaseBalanceConfig with fixed speed, position, capture, threshold and weight settings.
 * Default exposes the M156Prop preset through IBalanceConfig.
 */
using PropshaftBalancing.Config;

namespace PropshaftBalancing
{
    public static partial class StandardBalancingConfigurations
    {
        public static Config.BaseBalanceConfig GMFlange
        {
            // A new object is built on every read, so callers can change the returned config
            // without altering the preset.
            get
            {
                NutNoPhaseBalanceConfig result = new NutNoPhaseBalanceConfig();
                result.DesiredRPM = 938;
                result.DesiredRPMRange = 200;
                result.NumberingDirection = Config.Interfaces.NumberingDirection.Clockwise;
                result.StartNumber = 1;
                result.MagUnit = Config.Interfaces.ImbalanceMagUnit.Grams;
                result.NumberOfPositions = 4;
                result.NumberOfCaptures = 5;
                result.InbalanceHighThresh = 125;
                result.InbalanceLowThresh = 0;
                result.SplitWeights = true;
                result.TrialWeight = 5;
                // The only available weight equals TrialWeight, so split weights can only be made
                // from pieces of that single size, 5.0.
                result.AvailableWeights = new[] { 5.0 };
                // The text restates NumberOfPositions and NumberOfCaptures set above, so change it
                // whenever those values change.
                result.Description = "Retrieves 5 captures at 4 Positions (5+0, 0+90, 0+180, 0+270).\nResults are displayed in Grams about their respective angular phase (G@deg).\n";

                return result;
            }
        }

        /// <summary>
        /// Default is evaluated on every read and gives the same result as reading M156Prop
        /// directly.
        /// </summary>
        public static Config.Interfaces.IBalanceConfig Default => M156Prop;
    }
}
