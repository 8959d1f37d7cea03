/*
 * Holds preference values in the in-memory XML tree m_root, with one child element per group and
 * one grandchild per key. Load reads a whole file or starts empty, SetValue and GetBool work only
 * on that tree, and nothing reaches disk until Save is called.
 */
using System.IO;
using System.Xml.Linq;

namespace Velbebex.Common.Preferences;

/// <summary>
/// Preference values by group and key, stored as &lt;Preferences&gt;&lt;group&gt;&lt;key&gt;value&lt;/key&gt;...
/// </summary>
public class PreferencesFile
{
    private readonly XElement m_root = new XElement("Preferences");

    private PreferencesFile(XElement root)
    {
        m_root = root;
    }

    public PreferencesFile()
    {
    }

    /// <summary>
    /// Reads a preference file; a missing file gives empty preferences.
    /// </summary>
    public static PreferencesFile Load(string path)
    {
        // If no file exists, the result is a new empty root; a file that exists but holds
        // malformed XML makes XElement.Load throw.
        return File.Exists(path) ? new PreferencesFile(XElement.Load(path)) : new PreferencesFile();
    }

    public void Save(string path)
    {
        // The folder is created first so that a save into a folder that does not exist yet still
        // succeeds.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        m_root.Save(path);
    }

    public void SetValue(string key, string group, object value)
    {
        var groupElement = m_root.Element(group);
        if (groupElement == null)
        {
            groupElement = new XElement(group);
            m_root.Add(groupElement);
        }

        groupElement.SetElementValue(key, value);
    }

    public bool GetBool(string key, string group, bool defaultValue)
    {
        var value = m_root.Element(group)?.Element(key);
        // A missing group, a missing key or text that bool.TryParse rejects all give defaultValue.
        return value != null && bool.TryParse(value.Value, out var result) ? result : defaultValue;
    }
}
