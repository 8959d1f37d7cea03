/*
 * Loads four cursor files embedded in the assembly once, in the static constructor, and keeps them
 * in a dictionary keyed by short name; each public property reads one entry by its literal key. A
 * resource that cannot be found throws, so the type's initialization fails and any later use of
 * its members fails with it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;

namespace Converters;

internal static class CursorCatalog
{
    static CursorCatalog()
    {
        string[] names = ["HandOpen", "HandClosed", "VSplit", "HSplit"];
        cursorResources = [];

        foreach (string name in names)
        {
            using Stream? cursorStream = typeof(CursorCatalog).Assembly.GetManifestResourceStream(
                "sp_jCur" + name + ".cur");

            // GetManifestResourceStream gives null for an unknown resource name, so a missing file
            // surfaces here.
            if (cursorStream is null)
            {
                throw new ApplicationException("Error: Cursor resource has not been loaded.");
            }
            System.Windows.Input.Cursor curCursor = new(cursorStream, true);

            cursorResources[name] = curCursor;
        }
    }

    public static Cursor HandOpenCursor
    {
        get { return cursorResources["HandOpen"]; }
    }

    public static Cursor HandClosedCursor
    {
        get { return cursorResources["HandClosed"]; }
    }

    public static Cursor HorizontalSplitCursor
    {
        get { return cursorResources["HSplit"]; }
    }

    public static Cursor VerticalSplitCursor
    {
        get { return cursorResources["VSplit"]; }
    }

    #region Private Members

    private const string HandOpenKey = "HandOpen";
    private const string HandClosedKey = "HandClosed";
    private const string HSplitKey = "HSplit";
    private const string VSplitKey = "VSplit";

    /// <summary>
    /// Filled only by the static constructor, before any property can run.
    /// </summary>
    private static readonly Dictionary<string, Cursor> cursorResources;

    #endregion /Private Members
}
