/*
 * Holds a frequency mask (limit points plus their frequency and Y-limit units) and serves the
 * points in Hz, RPM or CPM. The constructor builds a lookup from unit type to point array once, so
 * GetMaskPointsInPreferredFrequencyUnits is a single dictionary read. Save and Load use a binary
 * record behind a version header, with fields in a fixed order, and ImportCsvData builds a mask
 * from CSV and marks it visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.FrequencyMasks
{
    public class FrequencyMask
    {
        /// <summary>
        /// Save writes this first and Load compares it, so a stream starting with any other string
        /// loads as null.
        /// </summary>
        private const string FileFormatVersionDate = "2021-02-22";

        public FrequencyMask(
            ImmutableArray<MaskPoint> maskPoints,
            UnitBase frequencyUnits,
            UnitBase yLimitValueUnits)
        {
            MaskPoints = maskPoints;
            OriginalFrequencyUnits = frequencyUnits;
            YLimitValueUnits = yLimitValueUnits;
            // This must run after the properties are set, because CreateMaskPointsDictionary reads
            // MaskPoints and OriginalFrequencyUnits.
            _mMaskPointsByFrequencyUnits = CreateMaskPointsDictionary();
        }

        /// <summary>
        /// ToArray makes a fresh array, so wrapping it without a copy leaves the caller no
        /// reference through which to change the points.
        /// </summary>
        public FrequencyMask(
            IEnumerable<MaskPoint> maskPoints,
            UnitBase frequencyUnits,
            UnitBase yLimitValueUnits)
            : this(ImmutableCollectionsMarshal.AsImmutableArray(maskPoints.ToArray()), frequencyUnits, yLimitValueUnits)
        {
        }

        public ImmutableArray<MaskPoint> MaskPoints { get; }
        public UnitBase OriginalFrequencyUnits { get; }
        public UnitBase YLimitValueUnits { get; }

        public bool Visible { get; set; }

        public static FrequencyMask ImportCsvData(Stream stream)
        {
            var ret = new FrequencyMaskCsvDataImporter().Import(stream);
            ret.Visible = true;
            return ret;
        }

        public static FrequencyMask? Load(Stream stream)
        {
            // Rewinds so reading starts at the header, which needs a seekable stream; leaveOpen
            // keeps the stream open for the caller.
            stream.Position = 0;
            FrequencyMask? ret = null;
            using var br = new BinaryReader(stream, System.Text.Encoding.UTF8, leaveOpen: true);
            if (br.ReadString() == FileFormatVersionDate)
            {
                bool visible = br.ReadBoolean();
                // Y-limit units are read before frequency units, matching Save; changing the order
                // on only one side would swap the two units.
                var yLimitsBase = br.ReadUnitBase();
                var frequencyBase = br.ReadUnitBase();
                var maskPoints = br.ReadMaskPoints();
                ret = new FrequencyMask(maskPoints, frequencyBase, yLimitsBase) { Visible = visible  };
            }

            return ret;
        }

        private readonly ImmutableDictionary<Type, ImmutableArray<MaskPoint>>
            _mMaskPointsByFrequencyUnits;
        
        /// <summary>
        /// For example, a point at 10 becomes 600 with the same Y limit, and the divide version
        /// turns 600 back into 10.
        /// </summary>
        private static ImmutableArray<MaskPoint>
            EntriesMultipliedByConversionFactor(ImmutableArray<MaskPoint> entries)

            => ImmutableCollectionsMarshal.AsImmutableArray(entries
                .Select(x => new MaskPoint(x.FrequencyValue * (double) 60, x.LimitYValue))
                .ToArray());

        private static ImmutableArray<MaskPoint>
            EntriesDividedByConversionFactor(ImmutableArray<MaskPoint> entries)
            => ImmutableCollectionsMarshal.AsImmutableArray(entries
                .Select(x => new MaskPoint(x.FrequencyValue / (double) 60, x.LimitYValue))
                .ToArray());

        private ImmutableDictionary<Type, ImmutableArray<MaskPoint>>
            CreateMaskPointsDictionary()
        {
            var dict = new Dictionary<Type, ImmutableArray<MaskPoint>>();

            Type unitOfOriginalPeaks = OriginalFrequencyUnits.GetType();
            Type unitHz = typeof(FrequencyBase);
            Type unitRpm = typeof(FrequencyRpm);
            Type unitCpm = typeof(FrequencyCpm);
            // Any unit type other than the three listed gets only this entry, so lookups in other
            // units return empty.
            dict[unitOfOriginalPeaks] = this.MaskPoints;

            if (unitOfOriginalPeaks == unitHz)
            {
                var multiplied = EntriesMultipliedByConversionFactor(MaskPoints);
                dict[unitRpm] = multiplied;
                dict[unitCpm] = multiplied;
            }

            // RPM and CPM hold the same numbers, so RPM points are reused for CPM and divided by
            // 60 for Hz.
            if (unitOfOriginalPeaks == unitRpm)
            {
                dict[unitCpm] = MaskPoints;
                var divided = EntriesDividedByConversionFactor(MaskPoints);
                dict[unitHz] = divided;
            }

            // Hz, RPM and unrecognised units return here; only CPM goes on to fill RPM and Hz
            // below.
            if (unitOfOriginalPeaks != unitCpm)
            {
                return dict.ToImmutableDictionary();
            }

            dict[unitRpm] = MaskPoints;
            var div = EntriesDividedByConversionFactor(MaskPoints);
            dict[unitHz] = div;

            return dict.ToImmutableDictionary();
        }

        /// <summary>
        /// The lookup keys on the runtime type of units, not on its value, so any instance of a
        /// registered unit type matches.
        /// </summary>
        public ImmutableArray<MaskPoint> GetMaskPointsInPreferredFrequencyUnits(UnitBase units)
        {
            if (_mMaskPointsByFrequencyUnits.TryGetValue(units.GetType(), out var found))
            {
                return found;
            }

            return ImmutableArray<MaskPoint>.Empty;
        }

        public void Save(Stream stream)
        {
            // Writing starts at offset 0, in the same field order that Load reads.
            stream.Position = 0;
            using var bw = new BinaryWriter(stream, System.Text.Encoding.UTF8, leaveOpen: true);
            bw.Write(FileFormatVersionDate);
            bw.Write(Visible);
            bw.Write(YLimitValueUnits);
            bw.Write(OriginalFrequencyUnits);
            bw.Write(MaskPoints);
        }
    }
}
