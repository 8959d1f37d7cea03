/*
 * Supplies a ready-made balancing configuration: nut placement on a six-bolt flange, strobe
 * method, results in grams. The getter builds and fills a new object on every read.
 */
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing
{
    public static partial class StandardBalancingConfigurations
    {
        /// <summary>
        /// The plug-in's default: strobe balancing of a propshaft with nuts on the six bolts of its flange, measured
        /// with the M4 propshaft probe.
        /// </summary>
        public static BaseBalanceConfig M156Prop
        {
            // A fresh object per read means a caller that edits the returned configuration leaves
            // the next read unchanged.
            get
            {
                NutStrobeBalancingConfig result = new NutStrobeBalancingConfig();
                result.DesiredRPM = 1500;
                result.DesiredRPMRange = 300;
                result.NumberingDirection = NumberingDirection.Clockwise;
                result.StartNumber = 1;
                result.MagUnit = ImbalanceMagUnit.Grams;
                result.NumberOfPositions = 6;
                result.MaxNumberOfNutsToStack = 3;
                result.NumberOfCaptures = 5;
                // The high threshold stays above the low one: 25 against 2, in the grams set by
                // MagUnit.
                result.InbalanceHighThresh = 25;
                result.InbalanceLowThresh = 2;
                result.SplitWeights = true;
                result.TrialWeight = 10;
                // A new array each time, so changing one result's weights leaves other results
                // alone.
                result.AvailableWeights = new[] { 2.5, 5.0, 10.0 };
                result.Description = "Strobe balancing with nuts on the 6 bolts of the flange.\nResults are shown in grams at the bolt positions.\n";

                return result;
            }
        }
    }
}
