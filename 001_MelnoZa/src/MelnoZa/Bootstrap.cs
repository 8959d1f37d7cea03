/*
 * Registers the application's services with two containers, SimpleIoC and VelbebexIoC.Default, in
 * one guarded pass. RegisterTypes uses a lock and a static flag so the registrations run once, and
 * every later call returns without touching either container. Most services are bound as
 * singletons. The filter and FFT state types go through RegisterMultiInstance. The resource
 * manager and the synchronizer are built by factory lambdas that run when the container creates
 * them.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using Velbebex;
using Velbebex.Common;
using Velbebex.Resources;
using Velbebex.Resources.Interfaces;
using Velbebex.Common.Controls;
using Velbebex.Common.Controls.Dialogs;
using Velbebex.Interfaces.Performance;
using Velbebex.Interfaces.Resources;
using Velbebex.Interfaces.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Convert;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;

namespace MelnoZa
{
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            // The flag is read and written only inside this lock scope, so two threads calling at
            // once cannot both see it false. The scope is released when the using block ends, even
            // on an exception.
            using (_lock.EnterScope())
            {
                if (!hasBeenCalled)
                {
                    // The flag is set before any registration runs, so if one of them throws it
                    // stays true and no later call attempts the registrations again.
                    hasBeenCalled = true;
                    SimpleIoC.RegisterSingleton<IMathsArray, MathsArrayIPP>();
                    SimpleIoC.RegisterSingleton<IConvert, ConvertIPP>();
                    SimpleIoC.RegisterSingleton<IMathsConstant, MathsConstantIPP>();
                    SimpleIoC.RegisterSingleton<ILevels, LevelsIPP>();
                    SimpleIoC.RegisterSingleton<IArray, ArrayIPP>();
                    SimpleIoC.RegisterSingleton<IWindowingFunctions, IntelIppWindowingFunctions>();
                    SimpleIoC.RegisterSingleton<IMaths, MathsIPP>();
                    SimpleIoC.RegisterSingleton<ICommonOptions, CommonOptions>();
                    SimpleIoC.RegisterSingleton<INAudioInstanceManager, MelnoZa.Common.Audio.NAudioInstanceManager>();
                    SimpleIoC.RegisterSingleton<IViewLocator, WinFormsViewLocator>();
                    SimpleIoC.RegisterSingleton<IFilters, IppFilters>();
                    // The factory ignores both lambda arguments. It builds the manager from the
                    // assembly holding HellCatMain as the base and the assembly holding
                    // AppResourceProvider as the secondary, plus the resource base name and the
                    // base assembly's public key.
                    SimpleIoC.RegisterSingleton<IAppResourceManager>((e, p) =>
                    {
                        var containingAssembly = Assembly.GetAssembly(typeof(HellCatMain));
                        if (containingAssembly == null)
                        {
                            throw new ApplicationException("Error");
                        }

                        var baseAssembly = containingAssembly;
                        var secondaryAssembly = Assembly.GetAssembly(typeof(AppResourceProvider));
                        return new AppResourceManager(baseAssembly, secondaryAssembly, "HellCat.Common.Properties.Resources", baseAssembly.GetName().GetPublicKey());
                    });

                    SimpleIoC.RegisterMultiInstance<IFIR32State, FIR32State>();
                    SimpleIoC.RegisterMultiInstance<IFIR64State, FIR64State>();
                    SimpleIoC.RegisterMultiInstance<IFIR6432State, FIR6432State>();
                    SimpleIoC.RegisterMultiInstance<IFFT32State, FFT32State>();
                    // This service and the synchronizer below are registered on
                    // VelbebexIoC.Default rather than SimpleIoC, so they have to be resolved from
                    // that container.
                    VelbebexIoC.Default.Register<IMessageBoxService, MessageBoxService>();
                    SimpleIoC.RegisterSingleton<IAppResourceProvider, AppResourceProvider>();

                    // Environment.CurrentManagedThreadId is read inside the factory, so it records
                    // the thread the factory runs on, not necessarily the thread that called
                    // RegisterTypes. The exception callback returns true for every exception.
                    VelbebexIoC
                        .Default
                        .Register<ISynchronizer, Synchronizer>()
                        .Factory(r => new Synchronizer(null, ThreadPoolScheduler.Instance, ex => true, Environment.CurrentManagedThreadId));
                }
            }
        }

        private static readonly Lock _lock = new Lock();
        private static bool hasBeenCalled;
    }
}
