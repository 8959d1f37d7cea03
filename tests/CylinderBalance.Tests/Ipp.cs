using Velbebex;
using Velbebex.Interfaces.Performance;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;

namespace CylinderBalance.Tests
{
    /// <summary>Registers the managed IPP classes of 004 the way the host's Bootstrap does.</summary>
    internal static class Ipp
    {
        static Ipp()
        {
            SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
            SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
            SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
            SimpleIoC.RegisterSingleton<IWindowingFunctions, IntelIppWindowingFunctions>();
            SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
            SimpleIoC.RegisterSingleton<IFilters, IppFilters>();
            SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();
            SimpleIoC.RegisterMultiInstance<IFIR64State, FIR64State>();
            SimpleIoC.RegisterMultiInstance<IFIR6432State, FIR6432State>();
            SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
        }

        public static void Register()
        {
        }
    }
}
