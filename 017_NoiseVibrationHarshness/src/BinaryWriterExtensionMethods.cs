/*
 * Writes units and frequency-mask points in the layout that the matching BinaryReader extensions
 * read: frequency before limit for a point, an Int32 count ahead of a list, and a unit's file-safe
 * Int32 identifier.
 */
using NoiseVibrationHarshness.FrequencyMasks;
using Velbebex.Automotive;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.IO;

namespace NoiseVibrationHarshness
{
    public static class BinaryWriterExtensionMethods
    {
        public static void WriteMaskPoint(this BinaryWriter writer, MaskPoint value)
        {
            writer.Write(value.FrequencyValue);
            writer.Write(value.LimitYValue);
        }

        public static void Write(this BinaryWriter writer, IList<MaskPoint> value)
        {
            writer.Write(value.Count);
            foreach (MaskPoint point in value)
            {
                WriteMaskPoint(writer, point);
            }
        }

        public static void Write(this BinaryWriter writer, UnitBase unitBase)
        {
            ArgumentNullException.ThrowIfNull(unitBase, nameof(unitBase));
            // A unit type without an identifier can't be written, because a reader would have
            // nothing to map back to it.
            int? identifier = UnitBaseFileSafeIdentifiers.GetIdentifierForUnitType(unitBase);
            if (!identifier.HasValue)
            {
                throw new IOException("Unit type has no file-safe identifier.");
            }
            writer.Write(identifier.Value);
        }
    }
}
