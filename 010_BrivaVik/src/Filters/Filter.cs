/*
 * Maps five WindowTypes values one-to-one onto the same-named WindowType values of
 * Velbebex.Interfaces.Performance; any other value throws ArgumentException naming the type
 * parameter.
 */
using Velbebex.Interfaces.Performance;
using BrivaVik.Signals;
using System;

namespace BrivaVik.Filters;

public class Filter
{
    public static WindowType ConvertWindowType(WindowTypes type)
    {
        return type switch
        {
            WindowTypes.Bartlett => WindowType.Bartlett,
            WindowTypes.Blackman => WindowType.Blackman,
            WindowTypes.Hamming => WindowType.Hamming,
            WindowTypes.Hann => WindowType.Hann,
            WindowTypes.Rectangular => WindowType.Rectangular,
            _ => throw new ArgumentException("not valid type", nameof(type)),
        };
    }
}
