using Velbebex;
using Velbebex.Interfaces.Performance;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;

/// <summary>
/// What the host sets up before a plug-in runs: the managed IPP classes of 004 registered the way the
/// host's Bootstrap does.
/// </summary>
internal static class Host
{
    static Host()
    {
        SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
        SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
        SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
        SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
        SimpleIoC.RegisterSingleton<IFilters, IppFilters>();
        SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();
        SimpleIoC.RegisterMultiInstance<IFIR64State, FIR64State>();
        SimpleIoC.RegisterMultiInstance<IFIR6432State, FIR6432State>();
        SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
        SimpleIoC.RegisterSingleton<IWindowingFunctions, IntelIppWindowingFunctions>();
    }

    public static void Ensure()
    {
    }
}
