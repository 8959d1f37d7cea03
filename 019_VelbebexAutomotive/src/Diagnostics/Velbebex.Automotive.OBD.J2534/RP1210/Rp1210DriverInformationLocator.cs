/*
 * Locates RP1210 vendor driver files by reading the master API.ini, taking the vendor names from
 * its [VENDORS] section, and pairing each name with an existing NAME32.ini and NAME32.dll on disk.
 * The text goes through a fixed pipeline. Backslash continuations are stripped, every whitespace
 * run becomes a comma, the result is split into sections keyed by normalized header, and the
 * vendor list is cut from the NAMES entry. No state is shared between calls apart from the
 * read-only separator array, so each lookup rereads the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Velbebex.VehicleCommunications.Rp1210.DriverLocation;

namespace Velbebex.Automotive.RP1210;

public static class Rp1210DriverInformationLocator
{
    private static readonly char[] CommaSeparator = new[] { ',' };

    /// <summary>
    /// Uses the default master file location, RP121032\API.ini under the common application data
    /// folder, with default search folders for the vendor files.
    /// </summary>
    public static VendorFiles[] FindVendorFiles()
    {
        var masterIniFilename = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "RP121032", "API.ini");

        return FindVendorFiles(masterIniFilename);
    }

    public static VendorFiles[] FindVendorFiles(
        string masterIniFilename,
        string? expectedVendorIniLocation = null,
        string[]? expectedVendorDllLocations = null)
    {
        // Stays empty when the master file has neither a [VENDORS] section nor any text before its
        // first header.
        var vendors = Array.Empty<VendorFiles>();

        if (!File.Exists(masterIniFilename))
        {
            return Array.Empty<VendorFiles>();
        }

        // Continuations are removed before whitespace is collapsed, because collapsing turns the
        // line breaks that end a continuation into commas.
        var iniSections = ReadIniSections(CollapseWhitespace(NormalizeLineContinuations(File.ReadAllText(masterIniFilename))));

        // Falls back to the unnamed leading section, keyed by the empty string, for files whose
        // names appear before any header.
        if (iniSections.TryGetValue("[VENDORS]", out var vendorSection)
            || iniSections.TryGetValue(string.Empty, out vendorSection))
        {
            // Duplicates are removed with VendorFiles.EqualityComparer only after the whole disk
            // search.
            vendors = GetVendorFiles(vendorSection, expectedVendorIniLocation, expectedVendorDllLocations)
                .Distinct(VendorFiles.EqualityComparer)
                .ToArray();
        }

        return vendors;
    }

    /// <summary>
    /// Drops each backslash together with the rest of its line and the first line-break character
    /// after it. For A, backslash, x, CR, LF, B, the CR is dropped and the LF kept, giving A, LF,
    /// B.
    /// </summary>
    private static string NormalizeLineContinuations(string iniContents)
    {
        var output = new StringBuilder(iniContents.Length);
        var inLineContinuation = false;

        foreach (var character in iniContents)
        {
            if (inLineContinuation)
            {
                if (character is '\r' or '\n')
                {
                    inLineContinuation = false;
                }

                continue;
            }

            if (character == '\\')
            {
                inLineContinuation = true;
                continue;
            }

            output.Append(character);
        }

        return output.ToString();
    }

    private static List<VendorFiles> GetVendorFiles(
        string vendorSection,
        string? expectedVendorIniLocation = null,
        string[]? expectedVendorDllLocations = null)
    {
        var vendors = new List<VendorFiles>();
        var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        // An empty ini location falls back to common application data just like null. An empty DLL
        // location array is kept, however, and then no vendor can match.
        if (string.IsNullOrEmpty(expectedVendorIniLocation))
        {
            expectedVendorIniLocation = commonAppData;
        }

        if (expectedVendorDllLocations is null)
        {
            var cacheData = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            expectedVendorDllLocations = new[] { commonAppData, cacheData };
        }

        // With a section of "Names=A,B" the value is "A,B" and the split yields A and B; empty
        // entries from doubled commas are dropped.
        var vendorNames = NormalizeVendorSeparators(GetVendorValuesFromSection(vendorSection))
            .Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < vendorNames.Length; i++)
        {
            var vendor = vendorNames[i];
            // A vendor named ABC needs ABC32.ini in the ini folder; names without that file are
            // skipped before any DLL search.
            var vendorIni = Path.Combine(expectedVendorIniLocation, vendor + "32.ini");
            if (!File.Exists(vendorIni))
            {
                continue;
            }

            // Folders are tried in array order and only the first one holding the DLL is paired,
            // so each vendor adds at most one entry.
            for (int j = 0; j < expectedVendorDllLocations.Length; j++)
            {
                var expectedVendorDllLocation = expectedVendorDllLocations[j];
                var vendorDll = Path.Combine(expectedVendorDllLocation, vendor + "32.dll");
                if (!File.Exists(vendorDll))
                {
                    continue;
                }

                vendors.Add(new VendorFiles(vendorIni, vendorDll));
                break;
            }
        }

        return vendors;
    }

    /// <summary>
    /// Every whitespace character and every '[' becomes a comma, so the later split treats them as
    /// separators.
    /// </summary>
    private static string NormalizeVendorSeparators(string vendorValues)
    {
        var output = new StringBuilder(vendorValues.Length);

        foreach (var character in vendorValues)
        {
            if (character == '[' || char.IsWhiteSpace(character))
            {
                output.Append(',');
                continue;
            }

            output.Append(character);
        }

        return output.ToString();
    }

    /// <summary>
    /// Takes the text after the first case-insensitive NAMES, skipping whitespace around an
    /// optional '='; without NAMES the whole section is used. Everything from the first ';' on is
    /// cut, which also drops any later parts that SaveSection merged with ';'.
    /// </summary>
    private static string GetVendorValuesFromSection(string sectionName)
    {
        var start = sectionName;
        var indexOfEquals = sectionName.ToUpperInvariant().IndexOf("NAMES", StringComparison.Ordinal);
        if (indexOfEquals >= 0)
        {
            indexOfEquals += "NAMES".Length;
            while (indexOfEquals < sectionName.Length && char.IsWhiteSpace(sectionName[indexOfEquals]))
            {
                indexOfEquals++;
            }

            if (indexOfEquals < sectionName.Length && sectionName[indexOfEquals] == '=')
            {
                indexOfEquals++;
            }

            while (indexOfEquals < sectionName.Length && char.IsWhiteSpace(sectionName[indexOfEquals]))
            {
                indexOfEquals++;
            }

            start = start.Substring(indexOfEquals);
        }

        var end = start.IndexOf(';');
        if (end >= 0)
        {
            start = start.Substring(0, end);
        }

        return start;
    }

    /// <summary>
    /// Each run of whitespace, line breaks included, becomes a single comma, so "A  B" followed by
    /// CRLF and "C" turns into "A,B,C".
    /// </summary>
    private static string CollapseWhitespace(string iniContents)
    {
        var output = new StringBuilder(iniContents.Length);
        var previousWasWhitespace = false;

        foreach (var character in iniContents)
        {
            if (char.IsWhiteSpace(character))
            {
                if (!previousWasWhitespace)
                {
                    output.Append(',');
                }

                previousWasWhitespace = true;
                continue;
            }

            output.Append(character);
            previousWasWhitespace = false;
        }

        return output.ToString();
    }

    /// <summary>
    /// Text before the first header is stored under the empty-string key, and headers are keyed in
    /// upper case within brackets. A header left unclosed at the end discards the text after its
    /// '['.
    /// </summary>
    private static Dictionary<string, string> ReadIniSections(string iniContents)
    {
        var iniSections = new Dictionary<string, string>();
        var sectionName = string.Empty;
        var sectionHeader = new StringBuilder();
        var inSectionHeader = false;
        var sectionValue = new StringBuilder();

        foreach (var character in iniContents)
        {
            if (inSectionHeader)
            {
                if (character == ']')
                {
                    inSectionHeader = false;
                    // The name is set here, but the section's text is saved only when the next '['
                    // or the end of input is reached.
                    sectionName = NormalizeSectionName(sectionHeader.ToString());
                    continue;
                }

                sectionHeader.Append(character);
                continue;
            }

            if (character == '[')
            {
                // Save the value of the previous section
                SaveSection(iniSections, sectionName, sectionValue.ToString());

                // Clear it for the next one
                sectionHeader.Clear();
                inSectionHeader = true;
                sectionValue.Clear();
                continue;
            }

            sectionValue.Append(character);
        }

        if (!inSectionHeader)
        {
            // Save the final section
            SaveSection(iniSections, sectionName, sectionValue.ToString());
        }

        return iniSections;
    }

    private static void SaveSection(Dictionary<string, string> iniSections, string sectionName, string sectionValue)
    {
        // Whitespace-only values are skipped, so an empty section never replaces or joins an
        // earlier one.
        if (sectionValue.Trim().Length == 0)
        {
            // Ignore the specified section name since it has no value associated with it
            return;
        }

        if (iniSections.TryGetValue(sectionName, out var value))
        {
            // Sections sharing a name are merged, separated by a semicolon
            sectionValue = value + ";" + sectionValue;
        }

        iniSections[sectionName] = sectionValue;
    }

    private static string NormalizeSectionName(string sectionName)
    {
        // For header "vendors" this gives "[VENDORS]", the key FindVendorFiles looks for.
        return "[" + sectionName.Trim().ToUpperInvariant() + "]";
    }
}
