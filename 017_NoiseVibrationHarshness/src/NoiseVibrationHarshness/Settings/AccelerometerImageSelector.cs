/*
 * Looks up an accelerometer image using only the part of the sensor name before the first
 * underscore, together with the axis orientation; it returns null when that prefix is empty.
 */
using System;
using Velbebex.Common;
using Velbebex.Devices;
using System.Drawing;

namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// Gets the image for the accelerometer.
    /// </summary>
    public static class AccelerometerImageSelector
    {
        public static Image GetImageForAccelerometer(string name, AxisOrientation orientation)
        {
            Image image = null;
            string[] splitInUnderscore = name.Split('_');

            // Split always returns at least one element, so the real test is the empty prefix. For
            // example, "ABC_12" looks up "ABC", while "_12" returns null.
            if (splitInUnderscore.Length > 0 && string.IsNullOrEmpty(splitInUnderscore[0]) == false)
            {
                image = HardwareConfiguration.Sensor.SensorInput.GetAccelerometerImage(splitInUnderscore[0], orientation);
            }

            return image;
        }
    }
}
