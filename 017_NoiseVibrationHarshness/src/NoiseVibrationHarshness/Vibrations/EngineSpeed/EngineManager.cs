/*
 * Loads the engine database once per process into a dictionary keyed by each engine's Id, and
 * exposes it read-only through the singleton. The constructor prefers a JSON file in the current
 * working directory. It falls back to the embedded resource of the same name when that file is
 * absent or when reading it throws. Both sources go through the same JSON parsing.
 */
namespace NoiseVibrationHarshness.Vibrations.EngineSpeed;

using System.Text.Json;
using System.Collections.Generic;

/// <summary>Singleton class, which manages the engine database.</summary>
public sealed class EngineManager
{
    private const string SourceFile = "EngineConfigurations.json";

    /// <summary>
    /// Lazy defers loading until Current is first read, and its default mode runs the factory at
    /// most once even when several threads race.
    /// </summary>
    private static readonly Lazy<EngineManager> instance = new(() => new EngineManager());

    private static readonly JsonSerializerOptions readerOptions = new()
    { PropertyNamingPolicy = JsonNamingPolicy.CamelCase, IgnoreReadOnlyFields = true,
      IgnoreReadOnlyProperties = true };

    private readonly IReadOnlyDictionary<Guid, DatabaseEngine> engines;

    private EngineManager()
    {
        if (!File.Exists(SourceFile))
        {
            this.engines = EngineManager.ReadLocalFile();
        }
        else
        {
            // Any exception while opening or parsing the external file, including one from a
            // repeated Id, is caught here and the embedded copy is used instead.
            try
            {
                using FileStream fileStream = new(SourceFile, FileMode.Open, FileAccess.Read);

                Velbebex.Common.Tracer.WriteInfo("Load vibration configuration from file '" + EngineManager.SourceFile +
                                             "'.");
                this.engines = EngineManager.ReadEngines(fileStream);
            }
            catch
            {
                Velbebex.Common.Tracer.WriteInfo("Failed to load engine configuration from file '" +
                                             EngineManager.SourceFile + "', use vibrations from binary.");
                this.engines = EngineManager.ReadLocalFile();
            }
        }
    }

    /// <summary>Returns the singleton instance of this class.</summary>
    public static EngineManager Current => EngineManager.instance.Value;

    /// <summary>Returns the list of possible engines.</summary>
    public IReadOnlyDictionary<Guid, DatabaseEngine> Engines => this.engines;

    /// <summary>
    /// The resource name is the namespace plus the file name, e.g.
    /// NoiseVibrationHarshness.Vibrations.EngineSpeed.EngineConfigurations.json; a missing resource
    /// yields an empty dictionary rather than an error.
    /// </summary>
    private static Dictionary<Guid, DatabaseEngine> ReadLocalFile()
    {
        using Stream? stream = System.Reflection.Assembly.GetExecutingAssembly()
                                                   .GetManifestResourceStream(typeof(EngineManager).Namespace +
                                                                              "." + EngineManager.SourceFile);
        return stream is not null ? EngineManager.ReadEngines(stream) : [];
    }

    private static Dictionary<Guid, DatabaseEngine> ReadEngines(Stream stream)
    {
        Dictionary<Guid, DatabaseEngine> values = [];
        using StreamReader reader = new(stream);
        // A JSON null literal deserialises to null, which leaves the dictionary empty.
        DatabaseEngine[]? databaseEngines =
            System.Text.Json.JsonSerializer.Deserialize<DatabaseEngine[]>(reader.ReadToEnd(),
                                                                          EngineManager.readerOptions);
        if (databaseEngines is not null)
        {
            for (int index = 0; index < databaseEngines.Length; index++)
            {
                DatabaseEngine databaseEngine = databaseEngines[index];
                // Add throws on a repeated Id, so every engine in the source must have a distinct
                // Id.
                values.Add(databaseEngine.Id, databaseEngine);
            }
        }

        return values;
    }
}
