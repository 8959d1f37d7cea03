using System;

/// <summary>
/// A device entry holding a serial number and a revision.
/// </summary>
internal sealed class DeviceEntry
{
    /// <summary>
    /// Parses a device entry from its text form.
    /// </summary>
    /// <param name="velbebex">The text of the entry.</param>
    internal DeviceEntry(String velbebex)
    {
        var sections = velbebex.Split(';');

        //////////
        if (sections.Length != 2)
        {
            throw new FormatException("The unique identifier file is an incorrect format.");
        }

        //////////
        uint p1;
        if (uint.TryParse(sections[0], out p1) == false)
        {
            throw new FormatException("Parameter 2 of the unique identifier file is an incorrect format.");
        }

        this.Set_P1(p1);

        //////////
        ushort p2;
        if (ushort.TryParse(sections[1], out p2) == false)
        {
            throw new FormatException("Parameter 1 of the unique identifier file is an incorrect format.");
        }

        this.Set_P2(p2);
    }
    
    /// <summary>
    /// Gets the serial number.
    /// </summary>
    /// <returns>The serial number.</returns>
    public UInt32 SerialNumber()
    {
        return this.p1;
    }

    /// <summary>
    /// Sets the serial number.
    /// </summary>
    /// <param name="p1">The serial number.</param>
    private void Set_P1(UInt32 p1)
    {
        this.p1 = p1;
    }

    /// <summary>
    /// Gets the revision.
    /// </summary>
    /// <returns>The revision.</returns>
    public UInt16 Revision()
    {
        return this.p2;
    }

    /// <summary>
    /// Sets the revision.
    /// </summary>
    /// <param name="p2">The revision.</param>
    private void Set_P2(UInt16 p2)
    {
        this.p2 = p2;
    }

    private UInt32 p1;
    private UInt16 p2;
}
