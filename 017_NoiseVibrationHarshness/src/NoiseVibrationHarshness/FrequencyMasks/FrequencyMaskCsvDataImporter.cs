/*
 * Imports a frequency mask from CSV text: the first row is a header, and each later row gives one
 * frequency and limit pair. Import clears earlier results and then reads the header, which finds
 * the frequency and limit columns and their units. It then reads the data rows into mask points
 * sorted by frequency. Column indexes and units are kept in fields set during the header pass and
 * read during the row pass, so the header must be read first. Every failure is reported by
 * throwing an import exception.
 */
using System.Collections.Immutable;
using System.Globalization;
using QuavoRix.CsvSupport.CsvReader;
using NoiseVibrationHarshness.FrequencyMasks.Exceptions;
using Velbebex.Automotive.DSP;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using BrivaVik;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.FrequencyMasks;

/// <summary>
/// Minimally supports import of data within a CSV file that fully describes a FrequencyMask.
/// </summary>
public class FrequencyMaskCsvDataImporter
{
    #region Fields

    /// <summary>
    /// Holds the stream of the current import; Reset sets it back to null.
    /// </summary>
    private Stream? _stream = null;
    /// <summary>
    /// -1 means no column has been found, which matches the not-found result of List.FindIndex.
    /// </summary>
    private int _frequencyColumnIndex;
    private int _limitColumnIndex;
    /// <summary>
    /// Stays null until IdentifyColumnUnits runs; a null here after the header is read makes the
    /// import fail.
    /// </summary>
    private UnitBase? _frequencyColumnUnits;
    private UnitBase? _limitColumnUnits;

    #endregion



    #region Constructor

    /// <summary>
    /// Default constructor
    /// </summary>
    public FrequencyMaskCsvDataImporter()
    {
        // Starts with both column indexes at -1 and no units, the same state Import begins with.
        Reset();
    }

    #endregion



    #region Properties

    /// <summary>
    /// Index of the column that has Frequency data (if any)
    /// </summary>
    public int FrequencyColumnIndex
    {
        get => _frequencyColumnIndex;
        private set
        {
            _frequencyColumnIndex = value;
        }
    }


    /// <summary>
    /// Index of the column that has Limit data (if any)
    /// </summary>
    public int LimitColumnIndex
    {
        get => _limitColumnIndex;
        private set
        {
            _limitColumnIndex = value;
        }
    }



    /// <summary>
    /// Units found in the Frequency column
    /// </summary>
    public UnitBase? FrequencyColumnUnits
    {
        get => _frequencyColumnUnits;
        private set
        {
            _frequencyColumnUnits = value;
        }
    }



    /// <summary>
    /// Units found in the Limit column
    /// </summary>
    public UnitBase? LimitColumnUnits
    {
        get => _limitColumnUnits;
        private set
        {
            _limitColumnUnits = value;
        }
    }

    #endregion



    #region Methods

    /// <summary>
    /// Import method.
    /// </summary>
    /// <param name="stream">Data stream.</param>
    /// <returns>Returns the dataset that was imported.</returns>
    public FrequencyMask Import(Stream stream)
    {
        // Clears indexes and units left by an earlier call, so one instance can import several
        // streams in turn.
        Reset();

        _stream = stream;

        using var reader = new CsvReader(_stream, Strings.Comma, Strings.DoubleQuote, true, true);

        ReadHeader(reader);

        // The null-forgiving operators hold because ReadHeader throws unless both units were set.
        return new FrequencyMask(ReadMaskPoints(reader), FrequencyColumnUnits!, LimitColumnUnits!);
    }



    /// <summary>
    /// Parses with the invariant culture and NumberStyles.Float, so "1.5e3" gives 1500 but "1,500"
    /// fails whatever the machine's culture. The CsvValue is passed to the exception so it can
    /// point at the bad cell.
    /// </summary>
    private static double ParseValue(CsvValue? csvValue, string text)
    {
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
        {
            throw new FrequencyMaskImportValueParsingException(Resources.FrequencyMaskCsvImporter_ValueParsingFailure, csvValue);
        }

        return result;
    }



    /// <summary>
    /// Turns each header cell into a padded, single-spaced string with the same count and order as
    /// the input. Its indexes therefore line up with data-row columns.
    /// </summary>
    private static List<string> NormalizeHeaderTexts(List<CsvValue> headerValues)
    {
        List<string> values = new(headerValues.Count);

        foreach (var item in headerValues)
            {
                string s = item.Text;
                s = s.Replace(Strings.SpaceTwo, Strings.Space);
                s = s.Replace(Strings.Comma, Strings.CommaPadded);
                s = s.Replace(Strings.CommaPadded, Strings.CommaSingle);
                s = s.Replace(Strings.Tab, Strings.Space);
                s = s.Replace(Strings.TabSpace, Strings.Space);
                s = s.Replace(Strings.SpaceTab, Strings.Space);
                // Padding both ends gives each marker in the header a space on either side, even
                // at the start or end of the cell.
                s = Strings.Space + s + Strings.Space;

                // One Replace pass does not rescan its own output, so the loop repeats until no
                // Strings.SpaceTwo is left.
                while (s.Contains(Strings.SpaceTwo))
                {
                    s = s.Replace(Strings.SpaceTwo, Strings.Space);
                }

                values.Add(s);
            }

        return values;
    }



    /// <summary>
    /// Matches unit markers in the upper-cased header text, and the first test that matches decides
    /// the unit. If a header holds more than one marker, the order of these checks decides the
    /// result. Returns null when no marker is found.
    /// </summary>
    private static UnitBase? IdentifyUnit(string headerText)
    {
        string upper = headerText.ToUpperInvariant();

        if ((upper.Contains(Strings.HzAlt)) || (upper.Contains(Strings.HzAlt2)))
        {
            return FrequencyBase.Instance;
        }

        if (upper.Contains(Strings.Rpm))
        {
            return FrequencyRpm.Instance;
        }

        if (upper.Contains(Strings.Cpm))
        {
            return FrequencyCpm.Instance;
        }

        if (upper.Contains(Strings.G))
        {
            return GForceBase.Instance;
        }

        if (upper.Contains(Strings.Dbg))
        {
            return GForceDecibelBase.Instance;
        }

        if (upper.Contains(Strings.MPerSecond) || upper.Contains(Strings.MPerSecond2))
        {
            return SiAccelerationBase.Instance;
        }

        if (upper.Contains(Strings.DbA) || upper.Contains(Strings.DbA2))
        {
            return Decibel.DecibelABase.Instance;
        }

        if (upper.Contains(Strings.DbB) || upper.Contains(Strings.DbB2))
        {
            return Decibel.DecibelBBase.Instance;
        }

        if (upper.Contains(Strings.DbC) || upper.Contains(Strings.DbC2))
        {
            return Decibel.DecibelCBase.Instance;
        }

        if (upper.Contains(Strings.Dbl) || upper.Contains(Strings.Decibels))
        {
            return Decibel.DecibelSplBase.Instance;
        }

        return null;
    }



    /// <summary>
    /// True only for the three frequency unit types; null gives false.
    /// </summary>
    private static bool IsFrequencyUnit(UnitBase? unit)
    {
        if (unit is not FrequencyBase && unit is not FrequencyRpm && unit is not FrequencyCpm)
        {
            return false;
        }

        return true;
    }



    /// <summary>
    /// True only for the acceleration and decibel unit types listed; null gives false.
    /// </summary>
    private static bool IsLimitUnit(UnitBase? unit)
    {
        if (unit is not GForceBase
            && unit is not GForceDecibelBase
            && unit is not SiAccelerationBase
            && unit is not Decibel.DecibelABase
            && unit is not Decibel.DecibelBBase
            && unit is not Decibel.DecibelCBase
            && unit is not Decibel.DecibelSplBase
           )
        {
            return false;
        }

        return true;
    }


    private void Reset()
    {
        _stream = null;
        FrequencyColumnIndex = -1;
        LimitColumnIndex = -1;
        FrequencyColumnUnits = null;
        LimitColumnUnits = null;
    }



    /// <summary>
    /// Reads every remaining row after the header. Any reader error throws, rows that are empty
    /// after trimming are skipped, and each other row must hold both columns. Frequencies must not
    /// be negative, and limits are not range-checked. The points are then sorted by frequency and
    /// checked for repeats.
    /// </summary>
    private ImmutableArray<MaskPoint> ReadMaskPoints(CsvReader reader)
    {
        double limit = default;
        var values = new List<MaskPoint>();

        while (reader.ReadLine(out List<CsvValue> row))
        {
            if (reader.LastError is not null)
            {
                throw new FrequencyMaskImportCsvFormattingException(Resources.FrequencyMaskCsvImporter_CsvFileFormatError, reader);
            }

            string[] texts = [.. row.Select(x => x.Text.Trim())];

            // Total trimmed length zero means every cell is blank; such a row is skipped before
            // row[0] is read.
            if (texts.Sum(x => x.Length) == 0)
            {
                // Just ignore blank rows
                continue;
            }

            int rowIndex = row[0].RowIndex;
            // A short row counts as missing: with the limit column at index 2, the row "10,5" has
            // only 2 values and throws.
            bool frequencyMissing = FrequencyColumnIndex >= row.Count;
            bool limitMissing = LimitColumnIndex >= row.Count;

            if (frequencyMissing || limitMissing)
            {
                throw new FrequencyMaskImportMissingValueException(Resources.FrequencyMaskCsvImporter_CsvValueMissing, rowIndex);
            }

            double val = ParseValue(row[FrequencyColumnIndex], texts[FrequencyColumnIndex]);

            if (val < 0.0d)
            {
                throw new FrequencyValueIsLessThanZeroException(Resources.FrequencyMaskCsvImporter_FrequencyValueLessThanZero, rowIndex);
            }

            limit = ParseValue(row[LimitColumnIndex], texts[LimitColumnIndex]);

            var mp = new MaskPoint(val, limit);

            values.Add(mp);
        }

        // Blank rows are not counted, so a file with one data row and several empty lines still
        // fails here.
        if (values.Count < 2)
        {
            throw new MaskMustHaveAtLeastTwoMaskPointsException(Resources.FrequencyMaskCsvImporter_AtLeastTwoDataRowsRequired);
        }

        // Sorting puts equal frequencies next to each other, which the adjacent-pair check below
        // relies on.
        var sortedPoints = values.OrderBy(x => x.FrequencyValue).ToArray();

        ValidateNoDuplicateFrequencies(sortedPoints);

        return [.. sortedPoints.ToArray()];
    }



    /// <summary>
    /// Compares each point with the one before it using exact double equality. For example, rows
    /// 10, 20, 10 sort to 10, 10, 20 and throw at the second 10. The exception gets the frequency
    /// column index, not a row index.
    /// </summary>
    private void ValidateNoDuplicateFrequencies(MaskPoint[] points)
    {
        MaskPoint current = default;

        for (int index = 1; index < points.Length; index++)
        {
            MaskPoint previous = points[index - 1];

            current = points[index];

            if (previous.FrequencyValue == current.FrequencyValue)
            {
                throw new FrequencyMaskImportFrequencyValueDuplicatedException(Resources.FrequencyMaskCsvImporter_FrequencyValuesDuplicated, FrequencyColumnIndex);
            }
        }
    }



    /// <summary>
    /// Throws if there is no first line or the reader reported an error on it. Otherwise it finds
    /// the columns and units and throws if either unit cannot be settled.
    /// </summary>
    private void ReadHeader(CsvReader reader)
    {
        if (!reader.ReadLine(out List<CsvValue> headerRow) || reader.LastError is not null)
        {
            throw new FrequencyMaskImportHeaderReadingException(Resources.FrequencyMaskCsvImporter_HeaderError);
        }

        var headerTexts = NormalizeHeaderTexts(headerRow);

        IdentifyColumns(headerTexts);

        if (!IdentifyColumnUnits(headerTexts))
        {
            throw new FrequencyMaskImportColumnIdentificationException(Resources.FrequencyMaskCsvImporter_ColumnIdentificationError);
        }
    }



    /// <summary>
    /// Looks first for the Strings.Frequency and Strings.Limit keywords in the header. Only a
    /// column still not found falls back to the first header whose unit marker is of the right
    /// kind. FindIndex takes the first match, so a later matching column is ignored.
    /// </summary>
    private void IdentifyColumns(List<string> headerTexts)
    {
        FrequencyColumnIndex = headerTexts.FindIndex(x => x.ToUpperInvariant().Contains(Strings.Frequency));
        LimitColumnIndex = headerTexts.FindIndex(x => x.ToUpperInvariant().Contains(Strings.Limit));

        if (FrequencyColumnIndex < 0)
        {
            FrequencyColumnIndex = headerTexts.FindIndex(x => FrequencyMaskCsvDataImporter.IsFrequencyUnit(FrequencyMaskCsvDataImporter.IdentifyUnit(x)));
        }

        if (LimitColumnIndex < 0)
        {
            LimitColumnIndex = headerTexts.FindIndex(x => FrequencyMaskCsvDataImporter.IsLimitUnit(FrequencyMaskCsvDataImporter.IdentifyUnit(x)));
        }
    }



    /// <summary>
    /// Returns false if either column was not found. A frequency header with no unit marker
    /// defaults to FrequencyBase, but a marker for a non-frequency unit throws. The limit unit is
    /// taken from its header as found, with no default, so a limit header with no marker gives
    /// false.
    /// </summary>
    private bool IdentifyColumnUnits(List<string> headerTexts)
    {
        if (FrequencyColumnIndex >= 0)
        {
            var frequencyUnitIdentification = IdentifyUnit(headerTexts[FrequencyColumnIndex]);

            if (frequencyUnitIdentification is not null && !IsFrequencyUnit(frequencyUnitIdentification))
            {
                throw new FrequencyColumnSpecifiesInappropriateUnitsException(Resources.FrequencyMaskCsvImporter_InappropriateColumnUnits, FrequencyColumnIndex);
            }

            FrequencyColumnUnits = frequencyUnitIdentification ?? FrequencyBase.Instance;
        }

        if (LimitColumnIndex >= 0)
        {
            LimitColumnUnits = IdentifyUnit(headerTexts[LimitColumnIndex]);
        }

        return FrequencyColumnUnits is not null && LimitColumnUnits is not null;
    }

    #endregion
}
