/*
 * Defines the exception that carries the message for an invalid powertrain.
 */
using System;

namespace NoiseVibrationHarshness.VehicleDetails;

public class InvalidPowertrainException(string errorMsg) : Exception(errorMsg);
