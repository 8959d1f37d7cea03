/*
 * Holds fixed lowercase string constants, most named as keys for make, model, engine, name, type,
 * value, library, version and id entries, plus a backup file extension.
 */
namespace MelnoZa.Common
{
  public class VehicleConstants
  {
    public const string KeyMake = "make";
    public const string KeyMakes = "makes";
    public const string KeyModel = "model";
    public const string KeyModels = "models";
    public const string KeyEngine = "engine";
    public const string KeyEngines = "engines";
    public const string KeyName = "name";
    public const string KeyType = "type";
    public const string KeyValue = "value";
    public const string KeyVehicleLib = "vehiclelibrary";
    public const string KeyVersion = "version";
    public const string KeyId = "id";
    public const string FileExtBackup = ".backup";
  }
}
