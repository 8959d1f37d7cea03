/*
 * Loads optional OEM settings from an embedded resource that is a zip archive. The resource name
 * and the entry name inside the archive are both built from the float table. The entry is opened
 * with the generated password only when its encryption passes the strength check, and the parsed
 * result is stored in OemSettings. The two Verify methods compare caller-supplied generators
 * against the internal ones.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.Automotive.Configuration;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Tach;

public static class AdvancedDiagnosticsToolOemSettings
{
    private static readonly Func<string> getResourceName = () => GetBase37AsString();
    private static readonly float[] TestArray = [215.6F, 200.599991F, 204.5F, 172.399994F, 200.5F, 218.399994F, 215.5F, 186.799988F, 182.399994F, 200.800003F, 190.399994F, 204.699997F, 198.699997F, 183.899994F, 198.899994F, 218.399994F, 215.5F, 185.5F, 186.599991F, 212F, 206.300003F, 209.399994F, 200.600006F, 162.300003F, 218F, 200.300003F, 177.100006F];
    /// <summary>
    /// Gets or sets the OEM Adavanced Diagnostics Tool embedded 'settings.json' used to override the default options.
    /// </summary>
    public static AdvancedConfiguration? OemSettings { get; set; }
    private static string NameOfOemDataFile() => getResourceName();
    /// <summary>
    /// SequenceEqual compares the two strings character by character, so any difference in length
    /// or case gives false.
    /// </summary>
    public static bool VerifyZipEntryPasswordGeneration(Func<string> getExpectedPasswordFunction) => getExpectedPasswordFunction().SequenceEqual(EncryptedResourcePasswordGenerator.GetPassword());
    public static bool VerifyResourceNameGeneration(Func<string> getExpectedResourceName) => getExpectedResourceName().SequenceEqual(getResourceName());
    /// <summary>
    /// Each float is truncated, shifted right by one and taken modulo 0x163; the values are then
    /// reversed and cast to characters.
    /// </summary>
    private static string GetBase37AsString() => string.Join(string.Empty, TestArray.Select(a => ((int)Math.Truncate(a) >> 1) % 0x163).Reverse().Select(a => (char)a).ToArray());
    private static void LoadOemSettingsIfPresent()
    {
        // If no resource has this name, OemSettings is left unchanged.
        using var stream = AppResources.GetResourceStream(getResourceName());
        if (stream is not null) ParseConfiguration(stream);
    }
    private static void ParseConfiguration(Stream stream)
    {
        using var zipFile = new ZipFile(stream);
        // The entry uses the same generated name as the resource itself.
        var entry = zipFile.GetEntry(NameOfOemDataFile());
        // An entry that fails the check is skipped silently. The password must be set before
        // GetInputStream, which needs it to decrypt.
        if (entry.IsEncryptedToASufficientStandard())
        {
            zipFile.Password = EncryptedResourcePasswordGenerator.GetPassword();
            using var jsonStream = zipFile.GetInputStream(entry);
            ParseContents(jsonStream);
        }
    }
    private static void ParseContents(Stream jsonStream)
    {
        using var reader = new StreamReader(jsonStream);
        // Exceptions from FromJson propagate to the caller, and OemSettings keeps its earlier
        // value.
        OemSettings = AdvancedConfiguration.FromJson(reader.ReadToEnd());
    }
}
