/*
 * Selects grams, gram-millimetres or gram-centimetres for imbalance magnitude.
 */
namespace PropshaftBalancing.Config.Interfaces
{
    public enum ImbalanceMagUnit
    {
        Grams,
        GramMillimeters,
        GramCentimeters,
    }
}
