/*
 * Loads a fixed set of cursor files embedded in the assembly once, on first use of the class, and
 * exposes each through a static property. The static constructor builds a WinForms Cursor for each
 * name in cursorNames and stores it in a table under that name. The properties read the table with
 * the same names.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Velbebex.Windows.Forms.Cursors;

public static class VelbebexCursors
{
  private const string HandOpenName = "HandOpen";
  private const string HandClosedName = "HandClosed";
  private const string ZoomInName = "ZoomIn";
  private const string ZoomOutName = "ZoomOut";
  private const string ZoomMarqueeName = "ZoomMarquee";
  private const string ZoomInXName = "ZoomInX";
  private const string ZoomOutXName = "ZoomOutX";
  private const string ZoomMarqueeXName = "ZoomMarqueeX";
  private const string TableHeaderResizeName = "TableHeaderResize";
  private static readonly string[] cursorNames =
  [
    "HandOpen", "HandClosed", "ZoomIn", "ZoomOut", "ZoomMarquee", "ZoomInX", "ZoomOutX", "ZoomMarqueeX", "TableHeaderResize"
  ];
  /// <summary>
  /// Holds only the cursors whose resource was found.
  /// </summary>
  private static readonly Hashtable Cursors;

  static VelbebexCursors()
  {
    string[] array = cursorNames;
    Cursors = new Hashtable();
    foreach (string text in array)
    {
      // The resource name is the namespace, the cursor name and ".cur", e.g.
      // "Velbebex.Windows.Forms.Cursors.HandOpen.cur".
      Stream manifestResourceStream = typeof(VelbebexCursors).Assembly.GetManifestResourceStream($"{typeof(VelbebexCursors).Namespace}.{text}.cur");
      // A missing resource is skipped, so its property returns null instead of throwing.
      if (manifestResourceStream != null)
      {
        Cursor value = new Cursor(manifestResourceStream);
        Cursors[text] = value;
      }
    }
  }

  public static Cursor HandOpen => (Cursor)Cursors["HandOpen"];

  public static Cursor HandClosed => (Cursor)Cursors["HandClosed"];

  public static Cursor ZoomIn => (Cursor)Cursors["ZoomIn"];

  public static Cursor ZoomOut => (Cursor)Cursors["ZoomOut"];

  public static Cursor ZoomMarquee => (Cursor)Cursors["ZoomMarquee"];

  public static Cursor ZoomInX => (Cursor)Cursors["ZoomInX"];

  public static Cursor ZoomOutX => (Cursor)Cursors["ZoomOutX"];

  public static Cursor ZoomMarqueeX => (Cursor)Cursors["ZoomMarqueeX"];

  public static Cursor TableHeaderResize => (Cursor)Cursors["TableHeaderResize"];
}
