using System;
using System.Collections.Generic;

/// <summary>
/// A list of device entries parsed from text.
/// </summary>
internal sealed class DeviceList
{
    /// <summary>
    /// Parses the device entries; entries that cannot be parsed are traced and skipped.
    /// </summary>
    /// <param name="txt">The text holding the entries.</param>
    public DeviceList(String txt)
    {
        this.SetRestrictions(new List<DeviceEntry>());

        var reqs = txt.Split(new Char[] { ';' });

        for (int i = 0; i < reqs.Length; i++)
        {
            var temp = reqs[i];

            try
            {
                this.GetEntries().Add(new DeviceEntry(temp));
            }
            catch (Exception exc)
            {
                Velbebex.Common.Tracer.WriteException(exc, true);
            }
        }
    }

    /// <summary>
    /// Gets the device entries.
    /// </summary>
    /// <returns>The list of device entries.</returns>
    public List<DeviceEntry> GetEntries()
    {
        return this.restrictions;
    }

    /// <summary>
    /// Sets the device entries.
    /// </summary>
    /// <param name="restrictions">The list of device entries.</param>
    private void SetRestrictions(List<DeviceEntry> restrictions)
    {
        this.restrictions = restrictions;
    }

    private List<DeviceEntry> restrictions;
}
