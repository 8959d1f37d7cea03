/*
 * Records a fault by location, description, debug text and pass-through error, and keeps a list
 * free of duplicates by comparing all four values. AddIfAbsent uses IsSameAs to check the list,
 * then appends only when no equal fault exists.
 */
using Velbebex.Automotive.OBD.J2534;
using System.Collections.Generic;

internal sealed class DiagnosticFault
{
    private readonly string Location;
    private readonly string Description;
    private readonly PassThruError PtErrorReturned;
    private readonly string DebugInfo;

    internal DiagnosticFault(string location,
                             string description,
                             string debug,
                             PassThruError pterrorreturned)
    {
        Location = location;
        Description = description;
        DebugInfo = debug;
        PtErrorReturned = pterrorreturned;
    }

    internal bool IsSameAs(DiagnosticFault other)
    {
        // The strings are compared by value, so two separately built faults with equal fields
        // match. The other fault must not be null.
        return Location == other.Location &&
                Description == other.Description &&
                PtErrorReturned == other.PtErrorReturned &&
                DebugInfo == other.DebugInfo;
    }

    internal bool AddIfAbsent(List<DiagnosticFault> list)
    {
        bool isPresent = list.Exists(IsSameAs);
        if (isPresent is false)
            list.Add(this);
        // True means an equal fault was already present and nothing was added. Adding the same
        // fault twice returns false the first time and true the second.
        return isPresent;
    }
}
