/*
 * Sets up and tears down the view-model layer around a shared container. RegisterFundamentalTypes,
 * which Initialise also reaches, registers the localizer, event publisher, disposables list and
 * exception handler once. RegisterModelTypes adds the keyboard and usage-time services. Begin
 * subscribes the theme to the system setting and keeps that subscription in the disposables list,
 * which ShutDown disposes, so Begin needs the fundamental types registered first. Logging goes to
 * a file in DataFolder once MinimalSetupForLogging has run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Linq;
using System.Reflection;

using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Tracer;
using Velbebex.Interfaces.Application;
using Velbebex.Interfaces.Diagnostics;
using Velbebex.Interfaces.WindowServices;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Feedback;

namespace Velbebex.ViewModels
{
    /// <summary>Registers the view-model layer's services and starts and stops the application model.</summary>
    public static class Bootstrap
    {
        /// <summary>
        /// The per-user local application data folder, where both the log and the usage file are
        /// kept.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Velbebex Technology", "GarraRio 7 T&M Series");

        /// <summary>
        /// Set at the start of RegisterFundamentalTypes so that later calls return at once. Because
        /// it is set before the registrations run, a registration that throws is not attempted
        /// again.
        /// </summary>
        private static bool fundamentalTypesRegistered;

        /// <summary>
        /// One handler instance for the whole process; the container's factory below hands out this
        /// same object.
        /// </summary>
        public static ISynchronizedExceptionHandler SynchronizedExceptionHandler { get; } = new TracingExceptionHandler();

        /// <summary>The services that everything else resolves: texts, events, disposables, the exception handler.</summary>
        public static void RegisterFundamentalTypes()
        {
            if (fundamentalTypesRegistered)
                return;

            fundamentalTypesRegistered = true;
            VelbebexIoC.Default.Register<Localizer>();
            VelbebexIoC.Default.Register<IEventPublisher, EventPublisher>();
            VelbebexIoC.Default.Register<IApplicationDisposables, ApplicationDisposables>();
            // The factory returns the static instance, so the property and the container give the
            // same handler.
            VelbebexIoC.Default.Register<ISynchronizedExceptionHandler, TracingExceptionHandler>().Factory(_ => SynchronizedExceptionHandler);
        }

        public static void MinimalSetupForLogging()
        {
            // Only the first call opens a log file; later calls keep the listener that is already
            // set.
            if (ReactiveTracer.TraceListener == null)
                ReactiveTracer.LogTo(Path.Combine(DataFolder, "GarraRio.log"));
        }

        public static void LogApplicationNameOem()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{Assembly.GetEntryAssembly()?.GetName().Name} (GarraRio 7 T&M Series)");
        }

        public static void LogInfo()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{Environment.OSVersion}, .NET {Environment.Version}, {Environment.ProcessorCount} processors");
        }

        public static void Initialise()
        {
            RegisterFundamentalTypes();
        }

        /// <summary>The services of the application model that the view-models use.</summary>
        public static void RegisterModelTypes()
        {
            VelbebexIoC.Default.Register<IKeyboardService, KeyboardService>();
            // The factory supplies the path of the usage file inside DataFolder.
            VelbebexIoC.Default.Register<IUsageTimeService, UsageTimeService>().Factory(_ => new UsageTimeService(Path.Combine(DataFolder, "usage.txt")));
        }

        public static void Begin()
        {
            // the theme follows the light or dark setting of the system
            var themes = VelbebexIoC.Default.Resolve<Velbebex.Services.Themes.INativeThemeResolver>(nameof(Begin));
            // Without a theme resolver the theme is left as it is. Otherwise the subscription
            // moves each configured theme onto the main scheduler before setting it, and is kept
            // in the application disposables so that ShutDown ends it.
            if (themes != null)
                VelbebexIoC.Default.Resolve<IApplicationDisposables>(nameof(Begin))?.Add(themes.ConfiguredTheme.ObserveOn(VelbebexIoC.Default.Resolve<ISynchronizer>(nameof(Begin)).MainScheduler).Subscribe(t => Velbebex.Services.Themes.Theme.Instance.Setting = t));
            ReactiveTracer.WriteLine(TraceLevel.Info, "Application model started");
        }

        public static void ShutDown()
        {
            (VelbebexIoC.Default.Resolve<IApplicationDisposables>(nameof(ShutDown)) as IDisposable)?.Dispose();
            ReactiveTracer.WriteLine(TraceLevel.Info, "Application model shut down");
        }

        private sealed class TracingExceptionHandler : ISynchronizedExceptionHandler
        {
            /// <summary>
            /// Writes the full exception text, stack included, at error level, and returns false
            /// for every exception.
            /// </summary>
            public bool Handle(Exception exception)
            {
                ReactiveTracer.WriteLine(TraceLevel.Error, exception.ToString());
                return false;
            }
        }
    }
}

namespace Velbebex.ViewModels.Services.Lifetime
{
    /// <summary>Ends the application.</summary>
    public interface IApplicationModel
    {
        void Exit();

        void Shutdown();
    }
}
