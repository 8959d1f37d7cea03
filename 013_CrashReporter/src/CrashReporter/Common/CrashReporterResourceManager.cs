using System.Configuration;
using System.Globalization;
using System.Reflection;
using Velbebex.Resources;
using Velbebex.Resources.Exceptions;
using Velbebex.Resources.Interfaces;

namespace CrashReporter.Common;

/// <summary>
/// Manages resources specific to the Crash Reporter.
/// This uses a hard-coded fallback if the OEM resources cannot be loaded.
/// </summary>
public class CrashReporterResourceManager
{
    // The service URL and upload path
    public static readonly string Url = ConfigurationManager.AppSettings["CrashReportUrl"] ?? "https://crashreport.vendor.example";
    public const string UploadPath = "/api/upload";

    // Defines the existing string resource keys that are then localised in different langages via Oem.dll.
    public const string ResIdCrashReporterTitle = "CommonTerms.CrashReporterTitle";
    /// <summary>
    /// These keys are looked up in the OEM resources and, on a miss, in the fallback dictionary,
    /// which is filled under the same constants.
    /// </summary>
    public const string ResIdAppName = "CommonTerms.ApplicationName";
    public const string ResIdAppCrashedMsg = "CommonTerms.ApplicationCrashedMessage";
    public const string ResIdAppHangDetectedMsg = "CommonTerms.ApplicationHangDetectedMessage";
    public const string ResIdAppCrashedReportMsg = "CommonTerms.ApplicationCrashedReportMessage";
    public const string ResIdAppCrashedHyperlinkMsg = "CommonTerms.ApplicationCrashedHyperlinkMessage";
    public const string ResIdRestartMsg = "CommonTerms.RestartMessage";
    public const string ResIdSendNow = "CommonTerms.SendNow";
    public const string ResIdDontSend = "CommonTerms.DontSend";
    public const string ResIdClickHere = "CommonTerms.ClickHere";
    public const string ResIdAppIcon = "CommonTerms.ApplicationIcon";
    public const string ResIdFileNotFound = "CommonTerms.FileNotFound";

    // Defines the default fallback strings
    private const string ResLocalCommonTitle = "{ApplicationName} Crash Report";
    /// <summary>
    /// The fallback texts keep "{ApplicationName}" literally; only strings from the OEM resources
    /// get it replaced.
    /// </summary>
    private const string ResLocalCommonApplicationCrashedMessage =
        "{ApplicationName} has encountered a problem and needs to close. We are sorry for the inconvenience.";
    private const string ResLocalCommonApplicationCrashedReportMessage
        = "We have created an error report that you can send to help us improve {ApplicationName}. "
        + "The report contains no personally identifiable information.";
    private const string ResLocalCommonApplicationCrashedHyperlinkMessage =
        "To see what this report contains, ";
    private const string ResLocalCommonRestartMessage = "Restart {ApplicationName}";
    private const string ResLocalCommonSendNow = "Send Now";
    private const string ResLocalCommonDontSend = "Don't Send";
    private const string ResLocalCommonClickHere = "click here";
    private const string ResLocalCommonFileNotFound = "File not found";

    /// <summary>
    /// CultureInfo for localisation of messagebox
    /// </summary>
    private readonly CultureInfo m_cultureInfo;

    /// <summary>
    /// Dictionary of fallback resources if OEM dll not available.
    /// </summary>
    private readonly Dictionary<string, object?> m_fallbackResourceDictionary = [];

    /// <summary>
    /// Application title obtained from the AppName string resource.
    /// </summary>
    private readonly string m_fallbackAppTitle;

    /// <summary>
    /// Resource manager to be used to obtain resources from OEM dll.
    /// </summary>
    private readonly IAppResourceManager m_resourceManager;

    /// <summary>
    /// Creates a new instance of <see cref="CrashReporterResourceManager"/>.
    /// </summary>
    /// <param name="culture">The culture to be used for localization</param>
    /// <param name="oemPath">The assembly with the Oem resource (defaults to Oem.dll)</param>
    /// <param name="fallbackAppTitle">The title that is to be used should resource OEM dll is not present/retrievable</param>
    public CrashReporterResourceManager(CultureInfo culture, string oemPath = "Oem.dll", string? fallbackAppTitle = null)
    {
        m_cultureInfo = culture;

        // Use the fallback resources
        SetFallbackResources(fallbackAppTitle);

        // Use the OEM resources
        m_resourceManager = ConstructLocalResourceManager(oemPath);
        // Runs while m_fallbackAppTitle is still null, so any {ApplicationName} in the OEM value
        // is removed rather than substituted. The value must be a string or the cast throws.
        m_fallbackAppTitle = (string)GetLocalisedObject(ResIdAppName)!;
    }

    /// <summary>
    /// Sets (local) the static resources defined in this manager.
    /// </summary>
    private void SetFallbackResources(string? title)
    {
        // This is also the source of m_fallbackAppTitle when the OEM assembly lacks the app name.
        m_fallbackResourceDictionary[ResIdAppName] = "Application";
        // A null or empty title keeps the template, placeholder included.
        m_fallbackResourceDictionary[ResIdCrashReporterTitle] = string.IsNullOrEmpty(title) ? ResLocalCommonTitle : title;
        m_fallbackResourceDictionary[ResIdAppCrashedMsg] =
            ResLocalCommonApplicationCrashedMessage;
        m_fallbackResourceDictionary[ResIdAppCrashedReportMsg] =
            ResLocalCommonApplicationCrashedReportMessage;
        m_fallbackResourceDictionary[ResIdAppCrashedHyperlinkMsg] =
            ResLocalCommonApplicationCrashedHyperlinkMessage;
        m_fallbackResourceDictionary[ResIdRestartMsg] = ResLocalCommonRestartMessage;
        m_fallbackResourceDictionary[ResIdSendNow] = ResLocalCommonSendNow;
        m_fallbackResourceDictionary[ResIdDontSend] = ResLocalCommonDontSend;
        m_fallbackResourceDictionary[ResIdClickHere] = ResLocalCommonClickHere;
        // The icon has no fallback, so callers get null whenever the OEM assembly does not supply
        // it.
        m_fallbackResourceDictionary[ResIdAppIcon] = null;
        m_fallbackResourceDictionary[ResIdFileNotFound] = ResLocalCommonFileNotFound;
    }

    /// <summary>
    /// Constructs a new <see cref="IAppResourceManager"/> using a given path
    /// to an OEM assembly.
    /// </summary>
    /// <param name="oemPath">Path to the OEM assembly.</param>
    /// <returns>An application resource manager.</returns>
    private IAppResourceManager ConstructLocalResourceManager(string oemPath)
    {
        var thisAssembly = Assembly.GetExecutingAssembly();
        var providerAssembly = Assembly.GetAssembly(typeof(AppResourceProvider));
        // Resources are read through the assembly that defines AppResourceProvider, and this
        // assembly's public key is passed along. GetAssembly of a directly referenced type does
        // not return null.
        return new AppResourceManager(providerAssembly!, oemPath, thisAssembly.GetName().GetPublicKey());
    }

    /// <summary>
    /// Attempts to get the requested object from the resource manager. If that fails, then the fallback dictionary is queried.
    /// </summary>
    /// <param name="resId">The resource id.</param>
    /// <returns>The localised object.</returns>
    public object? GetLocalisedObject(string resId)
    {
        // Only ResourceNotFoundException selects the fallback; any other exception from the OEM
        // manager reaches the caller.
        try
        {
            var obj = m_resourceManager.GetResource(resId, m_cultureInfo);

            var objStr = obj as string;
            if (objStr != null)
            {
                // For example, with the app name "Foo", "Restart {ApplicationName}" becomes
                // "Restart Foo".
                return objStr.Replace("{ApplicationName}", m_fallbackAppTitle);
            }

            return obj;
        }
        catch (ResourceNotFoundException)
        {
            // Ids not in the dictionary give null. Values are returned as stored, so fallback text
            // keeps its {ApplicationName} placeholder.
            return (m_fallbackResourceDictionary.ContainsKey(resId))
                ? m_fallbackResourceDictionary[resId]
                : null;
        }
    }
}
