/*
 * Selects whether an imbalance angle is given in degrees or millimetres.
 */
namespace PropshaftBalancing.Config.Interfaces
{
    public enum ImbalanceAngleUnit
    {
        Degrees,
        Millimeters
    }
}
