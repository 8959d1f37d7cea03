/*
 * Checks decoded values of a received message against fixed inclusive ranges. A preferred speed,
 * for any IPreferredSpeedMessage, must lie from 0 to 250 kph, and an
 * ElectronicEngineController1Message Rpm must lie from 0 to 8031.875.
 */
using System.Diagnostics.CodeAnalysis;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;

[SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "Designed for easier evolution.")]
public static class ReceivedJ1939MessageValidator
{
    /// <summary>
    /// Each check that applies is ANDed in, so a message of any other type returns true; a
    /// tachograph reading of 251 kph returns false.
    /// </summary>
    public static bool MainMessageFieldsValid(ReceivedJ1939Message receivedMessage)
    {
        var result = true;

        if (receivedMessage is IPreferredSpeedMessage vehicleSpeedReceivedMessage)
        {
            var preferredVehicleSpeedIsValid =
                vehicleSpeedReceivedMessage.PreferredVehicleSpeedInKph >=0 && 
                vehicleSpeedReceivedMessage.PreferredVehicleSpeedInKph <= 250;
            result = result && preferredVehicleSpeedIsValid;
        }
                
        if (receivedMessage is ElectronicEngineController1Message electronicEngineController1ReceivedMessage)
        {
            var rpmIsValid =
                electronicEngineController1ReceivedMessage.Rpm >= 0 &&
                electronicEngineController1ReceivedMessage.Rpm <= 8031.875;
            result = result && rpmIsValid;
        }

        return result;
    }
}
