/*
 * Carries two status texts and two colours, one pair for the vehicle communication interface and
 * one for the vehicle. The constructor sets them once as immutable event data, and read-only
 * properties expose them.
 */
using System.Drawing;

namespace MelnoZa.Common
{
  /// <summary>This is the event argument for the VehicleCommunicationInterfaceStatusEvent.</summary>
  public class VehicleCommunicationInterfaceStatusEventArgs : EventArgs
  {
    private readonly string _vciStatus;
    private readonly Color _vciColor;
    private readonly string _vehicleStatus;
    private readonly Color _vehicleColor;

    public VehicleCommunicationInterfaceStatusEventArgs(string vciStatus, Color vciColor, string vehicleStatus, Color vehicleColor)
    {
      _vciStatus = vciStatus;
      _vciColor = vciColor;
      _vehicleStatus = vehicleStatus;
      _vehicleColor = vehicleColor;
    }

    public string VciStatus => _vciStatus;

    public Color VciColor => _vciColor;

    public string VehicleStatus => _vehicleStatus;

    public Color VehicleColor => _vehicleColor;
  }
}
