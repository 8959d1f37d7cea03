/*
 * Declares a named probe that converts signals and maps value ranges both forward and inversely.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;

namespace Velbebex.Devices.Probes
{
    public interface IProbe
    {
        string Name { get; }

        Signal ConvertI(Signal signal);
        RangeD Convert(RangeD range);
        RangeD InvConvert(RangeD range);
    }
}
