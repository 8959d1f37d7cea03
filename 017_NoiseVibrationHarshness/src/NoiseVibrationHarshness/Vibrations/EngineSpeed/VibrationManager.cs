/*
 * Supplies localised vibration names and descriptions, each held as a key-to-text map for the
 * current UI language. Two JSON converters use these maps to turn keys stored in JSON into display
 * texts while a VibrationDescriptor is deserialised. Each map is read once, when the singleton is
 * first touched, from a file in the working directory or else from an embedded resource. Each
 * source holds one inner map per language tag. The converters only read, and writing throws
 * NotSupportedException, so descriptors can be loaded with them but not serialised.
 */
namespace NoiseVibrationHarshness.Vibrations.EngineSpeed;

using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
///   Singleton class, which manages the language-depending vibration names and descriptions used in a
///   <see cref="VibrationDescriptor" />.
/// </summary>
public sealed class VibrationManager
{
    private const string NamesFile = "VibrationNames.json";

    private const string DescriptionsFile = "VibrationDescriptions.json";

    private static readonly Lazy<VibrationManager> instance = new(() => new VibrationManager());

    private static readonly JsonSerializerOptions readerOptions = new()
    { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, IgnoreReadOnlyFields = true,
      IgnoreReadOnlyProperties = true };

    private readonly Dictionary<string, string> vibrationNames = [];

    private readonly Dictionary<string, string> vibrationDescriptions = [];

    private VibrationManager()
    {
        // Names and descriptions are loaded independently, so one may come from the external file
        // while the other falls back to the resource.
        this.vibrationNames = VibrationManager.ReadFile(VibrationManager.NamesFile, "names");
        this.vibrationDescriptions = VibrationManager.ReadFile(VibrationManager.DescriptionsFile, "descriptions");
    }

    /// <summary>Returns the singleton instance of this class.</summary>
    public static VibrationManager Current => VibrationManager.instance.Value;

    /// <summary>Returns the list of available vibration names which can be used in a <see cref="VibrationDescriptor" />.</summary>
    public IReadOnlyDictionary<string, string> VibrationNames => this.vibrationNames;

    /// <summary>Returns the list of available vibration descriptions which can be used in a <see cref="VibrationDescriptor" />.</summary>
    public IReadOnlyDictionary<string, string> VibrationDescriptions => this.vibrationDescriptions;

    private static Dictionary<string, string> ReadFile(string fileName, string fileType)
    {
        if (File.Exists(fileName))
        {
            // Errors while opening, parsing or picking the language, such as a missing en-GB
            // entry, are caught and the embedded resource is tried instead; an exception raised
            // there propagates out of the constructor.
            try
            {
                using FileStream fileStream = new(fileName, FileMode.Open, FileAccess.Read);

                Velbebex.Common.Tracer.WriteInfo("Load vibration configuration " + fileType + " from file.");
                return VibrationManager.ReadVibrations(fileStream);
            }
            catch
            {
                Velbebex.Common.Tracer.WriteInfo($"Failed to load vibration configuration {fileType} from file, use {fileType} from binary.");
                return VibrationManager.ReadLocalFile(fileName);
            }
        }
        else
        {
            return VibrationManager.ReadLocalFile(fileName);
        }
    }

    /// <summary>
    /// Here the resource sits under Assets, e.g.
    /// NoiseVibrationHarshness.Vibrations.EngineSpeed.Assets.VibrationNames.json; a missing
    /// resource gives an empty map.
    /// </summary>
    private static Dictionary<string, string> ReadLocalFile(string resourceName)
    {
        using Stream? stream = System.Reflection.Assembly.GetExecutingAssembly()
                                                   .GetManifestResourceStream(typeof(VibrationManager).Namespace +
                                                                              ".Assets." + resourceName);
        return stream is not null ? VibrationManager.ReadVibrations(stream) : [];
    }

    private static Dictionary<string, string> ReadVibrations(Stream stream)
    {
        // IetfLanguageTag gives a tag such as de-DE. If the JSON has no de-DE entry, en-GB is
        // used, and if that is missing too, the indexer below throws KeyNotFoundException.
        string languageTag = CultureInfo.CurrentUICulture.IetfLanguageTag;
        using StreamReader reader = new(stream);
        Dictionary<string, Dictionary<string, string>>? jsonValues =
            System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                reader.ReadToEnd(), VibrationManager.readerOptions);
        if (jsonValues is not null)
        {
            if (!jsonValues.ContainsKey(languageTag))
            {
                languageTag = "en-GB";
            }

            return jsonValues[languageTag];
        }

        return [];
    }
}

internal sealed class DescriptionJsonConverter : JsonConverter<string>
{
    /// <inheritdoc />
    public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(string);

    /// <inheritdoc />
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string? text = reader.GetString();
        // Reading Current loads both maps on first use; an unknown key throws KeyNotFoundException
        // and fails the whole deserialisation.
        return VibrationManager.Current.VibrationDescriptions[text ?? ""];
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) =>
        throw new NotSupportedException();
}

internal sealed class NameJsonConverter : JsonConverter<string>
{
    /// <inheritdoc />
    public override bool CanConvert(Type typeToConvert) => typeToConvert == typeof(string);

    /// <inheritdoc />
    public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string? text = reader.GetString();
        // A JSON null gives an empty name without a lookup; any other string must exist as a key
        // in VibrationNames, or KeyNotFoundException is thrown.
        if (text is null)
        {
            return string.Empty;
        }

        return VibrationManager.Current.VibrationNames[text];
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) =>
        throw new NotSupportedException();
}
