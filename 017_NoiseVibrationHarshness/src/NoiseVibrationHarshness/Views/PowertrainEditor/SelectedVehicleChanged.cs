/*
 * Handler shape for a change of the selected vehicle, given as its IPowertrain.
 */
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

public delegate void SelectedVehicleChanged(IPowertrain car);
