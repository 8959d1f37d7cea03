#nullable enable

using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using Velbebex.Common;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Configuration;

namespace MelnoZa.Common.Security
{
  /// <summary>
  /// <p>
  /// <b>The exception that is thrown when a FeatureLookup attemps to query an unexisting feature name</b>
  /// </p>
  /// <para>This class can be used directly.</para>
  /// </summary>
  [Serializable]
  public class FeatureNotFoundException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the FeatureNotFoundException class.
    /// </summary>
    public FeatureNotFoundException()
    { }

    /// <summary>
    /// Initializes a new instance of the FeatureNotFoundException class with a specified error message.
    /// </summary>
    /// <param name="featureName">The message that describes the error.</param>
    public FeatureNotFoundException(string featureName)
        : base(@"Feature with name «" + featureName + @"» not found!")
    {}

    /// <summary>
    /// Initializes a new instance of the FeatureNotFoundException class with a specified error message and a reference to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
    public FeatureNotFoundException(string message, Exception innerException)
        : base(message, innerException)
    { }
  }

  public partial class FeaturesLookup
  {
    /// <summary>File must be present with name :
    ///   VelbebexFeatures.xml
    /// </summary>
    private const string _featuresFileName = "VelbebexFeatures.xml";
    /// <summary>File must be present with name :
    ///   OemVelbebexFeatures.xml
    /// </summary>
    private const string _oemFeaturesFileName = "OemVelbebexFeatures.xml";
    /// <summary>
    /// These appSettings keys are never copied into the features.
    /// </summary>
    private readonly List<string> IgnoreList = [
      "AutoConnectList", "AutoDetectDevices", "DisableUsbDriverPackage" ];
    private static readonly char[] _FeatureListDelimiters = [ ',' ];
    /// <summary>
    /// If the constructor throws, Lazy caches the exception and rethrows it on every later
    /// GetInstance.
    /// </summary>
    private static readonly Lazy<FeaturesLookup> _instance = new (() => new FeaturesLookup());
    private readonly ReadOnlyDictionary<string, string> _readOnlyDictionary;
    /// <summary>
    /// A collection of the "LicenseExpression" nodes of the added plug-ins or Features File.
    /// </summary>
    private readonly PlugInLicenseExpressionDictionary _plugInLicenseExpressionDictionary;

    /// <summary>
    /// Loads the features of the entry assembly's resource, the OEM override and the configuration file.
    /// </summary>
    public FeaturesLookup()
    {
      _plugInLicenseExpressionDictionary = new PlugInLicenseExpressionDictionary();

      // Throws unless an entry assembly exists and embeds the features resource under exactly this
      // name.
      Assembly entryAssembly = Assembly.GetEntryAssembly()
          ?? throw new InvalidOperationException("The entry assembly could not be determined.");

      using Stream velbebexFeaturesResourceStream = entryAssembly.GetManifestResourceStream(_featuresFileName)
          ?? throw new InvalidOperationException("The features resource could not be found.");

      using Stream? oemFeaturesResourceStream = AppResources.GetResourceStream(_oemFeaturesFileName, true);

      // Sources are applied in this order: the embedded file, then the OEM file, then appSettings.
      // Later sources overwrite earlier ones key by key, so an OEM value beats the embedded one
      // and appSettings beats both.
      Dictionary<string, string> d = [];
      PopulateDictionary(velbebexFeaturesResourceStream, d);

      if (oemFeaturesResourceStream != null)
      {
        PopulateDictionary(oemFeaturesResourceStream, d);
      }

      PopulateFromConfigFile(d);
      // Only the read-only wrapper is kept, so the features cannot change after construction.
      _readOnlyDictionary = d.AsReadOnly();
    }

    /// <summary>
    /// Uses the same precedence as the parameterless constructor and still reads appSettings.
    /// </summary>
    public FeaturesLookup(Stream velbebexFeaturesResourceStream, Stream? oemFeaturesResourceStream)
    {
      _plugInLicenseExpressionDictionary = new PlugInLicenseExpressionDictionary();

      Dictionary<string, string> d = [];
      PopulateDictionary(velbebexFeaturesResourceStream, d);

      if (oemFeaturesResourceStream != null)
      {
        PopulateDictionary(oemFeaturesResourceStream, d);
      }

      PopulateFromConfigFile(d);
      _readOnlyDictionary = d.AsReadOnly();
    }

    public static FeaturesLookup GetInstance()
    {
      return _instance.Value;
    }

    public string? GetFeature(string name)
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      // Returns null for a missing name, whereas GetFeature<T> throws FeatureNotFoundException.
      if (_readOnlyDictionary.TryGetValue(name, value: out string? value))
      {
        return value;
      }

      return null;
    }

    public T GetFeature<T>(string name)
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (this.TryGetFeature(name, out T feature))
      {
        return feature;
      }

      throw new FeatureNotFoundException(name);
    }

    public T GetFeature<T>(string name, T defaultValue)
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (this.TryGetFeature(name, out T feature))
      {
        return feature;
      }

      return defaultValue;
    }

    public T GetFeatureEnum<T>(string name) where T : struct, Enum
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (this.TryGetFeatureEnum(name, out T enumVal))
      {
        return enumVal;
      }

      throw new FeatureNotFoundException(name);
    }

    public T GetFeatureEnum<T>(string name, T defaultValue) where T : struct, Enum
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (this.TryGetFeatureEnum<T>(name, out T enumVal))
      {
        return enumVal;
      }

      return defaultValue;
    }

    public bool TryGetFeatureEnum<T>(string name, out T feature) where T : struct, Enum
    {
      ArgumentException.ThrowIfNullOrEmpty(name);

      if (_readOnlyDictionary.TryGetValue(name, out string? featureVal))
      {
        // Enum.TryParse here is case-sensitive and also accepts numeric text, including numbers
        // that are not defined members.
        if (Enum.TryParse(featureVal, out T enumVal))
        {
          feature = enumVal;
          return true;
        }
      }

      feature = default;
      return false;
    }

    public IEnumerable<string> GetFeatureList(string name, bool caseSensitive)
    {
      string? foundFeature = GetFeature(name);

      // A missing or empty feature yields an empty sequence.
      if (string.IsNullOrEmpty(foundFeature))
      {
        return Array.Empty<string>();
      }

      // Entries are trimmed and deduplicated in first-seen order. For example, "a, b,,B" with
      // caseSensitive false gives "A", "B".
      return foundFeature.Split(_FeatureListDelimiters, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim())
          .Select(Converter)
          .Distinct();

      ///
      /// Inplace delegate to convert whether string case insensitively
      ///
      string Converter(string s)
      {
        if (caseSensitive)
          return s;

        return s.ToUpperInvariant();
      }
    }

    public string? GetPlugInLicenseExpression(string plugInName)
    {
      // Keys are lower-cased both when added and when looked up, so plug-in names match
      // case-insensitively.
      if (_plugInLicenseExpressionDictionary.TryGetValue(plugInName.ToLowerInvariant(),
          out string? result))
      {
        return result;
      }

      return null;
    }

    /// <summary>
    /// An explicit static constructor delays static field initialization until the type is first
    /// used.
    /// </summary>
    static FeaturesLookup()
    { }

    private static string? GetAttrValue(XmlNode? node, string Name)
    {
      if (node == null || node.Attributes == null)
      {
        return null;
      }

      XmlAttribute? nameAttr = node.Attributes[Name];

      if (nameAttr == null)
      {
        return null;
      }

      return nameAttr.Value;
    }

    ///
    /// Load all the "ApplicationFeature" child nodes under the "Features" 
    /// node and populate the dictionary
    ///
    [SuppressMessage("Style", "IDE0034:Simplify \'default\' expression", Justification = "<Pending>")]
    private static void PopulateFeature(
        XmlNode n,
        string? featureName,
        Dictionary<string, string> dictionary)
    {
      string? name = GetAttrValue(n, "Name");

      if (name != null)
      {
        string value = n.InnerText;

        if (featureName != null)
        {
          // Plug-in features are keyed as "PlugInName.FeatureName". For example, plug-in "Scope"
          // with feature "Rate" becomes "Scope.Rate". Under an unnamed plug-in the bare name is
          // used.
          name = featureName + @"." + name;
        }

        // A duplicate name overwrites the earlier value.
        dictionary[name] = value;
      }
    }

    ///
    /// Read all the properties under the serial numbers in app.config into
    /// the dictionary.
    ///
    private void PopulateFromConfigFile(Dictionary<string, string> dictionary)
    {
      NameValueCollection properties = ConfigurationManager.AppSettings;

      for (int i = 0; i < properties.Count; i++)
      {
        string? key = properties.GetKey(i);

        if (key != null && !IgnoreList.Contains(key))
        {
          // A null setting value is stored as an empty string.
          dictionary[key] = properties[i] ?? string.Empty;
        }
      }
    }

    [SuppressMessage("Style", "IDE0034:Simplify \'default\' expression", Justification = "<Pending>")]
    private void PopulateDictionary(Stream document, Dictionary<string, string> dictionary)
    {
      // The stream is rewound before reading, so it must be seekable.
      document.Seek(0, SeekOrigin.Begin);

      XmlDocument doc = new ();
      doc.Load(document);

      // Without a Velbebex root that has a Features child, nothing is added and no error is
      // raised.
      var root = doc.SelectSingleNode("Velbebex/Features");

      if (root != null)
      {
        foreach (XmlNode node in root.ChildNodes)
        {
          if (node.Name == "ApplicationFeature")
          {
            PopulateFeature(node, null, dictionary);
          }
          else if (node.Name == "PlugInFeatures")
          {
            PopulateFeatures(node, dictionary);
          }
        }
      }
    }

    [SuppressMessage("Style", "IDE0034:Simplify \'default\' expression", Justification = "<Pending>")]
    private void PopulateFeatures(XmlNode node, Dictionary<string, string> dictionary)
    {
      string? featureName = GetAttrValue(node, "Name");

      foreach (XmlNode n in node.ChildNodes)
      {
        if (n.Name == "PlugInFeature")
        {
          PopulateFeature(n, featureName, dictionary);
        }

        if (n.Name == "LicenseExpression")
        {
          if (featureName != null)
          {
            // Add throws on a duplicate plug-in name, compared case-insensitively. This includes a
            // name repeated across the embedded and OEM files, since both fill the same
            // dictionary. A LicenseExpression under an unnamed PlugInFeatures is ignored.
            _plugInLicenseExpressionDictionary.Add(featureName.ToLowerInvariant(), n.InnerText);
          }
        }
      }
    }
  }

  /// <summary>
  /// A dictionary that contains parsed license expression declarations.
  /// </summary>
  public class PlugInLicenseExpressionDictionary : Dictionary<string, string>
  { }
}
