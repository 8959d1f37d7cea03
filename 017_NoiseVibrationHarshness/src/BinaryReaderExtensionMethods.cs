/*
 * Reads back the binary encoding of units and frequency-mask points: a unit is an Int32 identifier
 * mapped through UnitBaseFileSafeIdentifiers, a mask point is two doubles (frequency, then limit),
 * and a list is an Int32 count followed by that many points.
 */
using NoiseVibrationHarshness.FrequencyMasks;
using Velbebex.Automotive;
using BrivaVik.Units;
using System.Collections.Generic;
using System.IO;

namespace NoiseVibrationHarshness
{
    public static class BinaryReaderExtensionMethods
    {
        public static UnitBase ReadUnitBase(this BinaryReader reader)
        {
            UnitBase unit = UnitBaseFileSafeIdentifiers.GetTypeInstanceForIdentifier(reader.ReadInt32());
            // An identifier with no known unit is treated as corrupt input.
            if ((object)unit != null)
            {
                return unit;
            }
            throw new IOException("Unrecognised unit type identifier.");
        }

        public static MaskPoint ReadMaskPoint(this BinaryReader reader)
        {
            double frequency = reader.ReadDouble();
            double limit = reader.ReadDouble();
            return new MaskPoint(frequency, limit);
        }

        public static List<MaskPoint> ReadMaskPoints(this BinaryReader reader)
        {
            // A count of zero gives an empty list, and a negative count makes the List constructor
            // throw.
            int count = reader.ReadInt32();
            List<MaskPoint> points = new List<MaskPoint>(count);
            for (; count > 0; count--)
            {
                MaskPoint point = ReadMaskPoint(reader);
                points.Add(point);
            }
            return points;
        }
    }
}
