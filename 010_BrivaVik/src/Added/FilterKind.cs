namespace BrivaVik.Filters;

/// <summary>
/// Kind of a FIR filter. FilterF and FilterFD name the members Lowpass..Bandstop, FilterD and FilterFunction
/// LowPass..BandStop: both spellings stand for the same kind.
/// </summary>
public enum FilterKind
{
    Lowpass,
    Highpass,
    Bandpass,
    Bandstop,
    LowPass = Lowpass,
    HighPass = Highpass,
    BandPass = Bandpass,
    BandStop = Bandstop,
}
