/*
 * Serves as the program entry point: it initializes bootstrap, applies single-instance handling
 * and runs the WPF App. A handler passes the arguments of later launches to the running App, and
 * its unsubscription is registered with the application disposables. If an instance already exists
 * and the limit is inactive, the App launches directly unless an argument passes a check.
 * Otherwise it launches only if Start succeeds.
 */
namespace Converters;

using System;
using System.Reactive.Disposables;

using Velbebex.Interfaces.Application;
using Velbebex.Interfaces.Diagnostics;
using Velbebex.Interop.Common.SingleApplicationInstanceHandling;
using Velbebex.MVVM.IoC;

using GarraRio.Wpf;

/// <summary>
///     Program entry point
/// </summary>
internal sealed class Startup
{
    private static App app;

    [STAThread]
    public static void Main(string[] args)
    {
        AppBootstrap.Initialize();
        var instance = new SingleApplicationInstanceHandler();
        instance.NewInstanceStarted += OnNewInstanceStarted;
        VelbebexIoC.Default
            .Resolve<IApplicationDisposables>(StringTable.GetString(23769))
            .Add(Disposable.Create(() => instance.NewInstanceStarted -= OnNewInstanceStarted));

        if (!SingleApplicationInstanceHandler.SingleInstanceLimitActive && instance.HasExistingInstance())
            if (args.Length == 0 || !PPS.aly.a(args[ValueTable.GetInt(1)]))
            {
                LaunchAndRun(args);
                return;
            }

        if (instance.Start(args)) LaunchAndRun(args);
    }

    private static void OnNewInstanceStarted(object sender, StartUpEventArgs e)
    {
        // Arguments that arrive before the App exists are dropped.
        if (app is null) return;
        app.ProcessStartupArguments(e.Args);
    }

    private static void LaunchAndRun(string[] args)
    {
        try
        {
            app = new App();
            app.InitializeComponent();
            app.Run();
        }
        catch (Exception ex)
        {
            // The exception is swallowed only when a registered handler reports it handled;
            // otherwise it is rethrown with its original stack.
            if (VelbebexIoC.Default.IsRegistered<ISynchronizedExceptionHandler>())
                if (VelbebexIoC.Default.Resolve<ISynchronizedExceptionHandler>(StringTable.GetString(23686)).Handle(ex))
                    return;

            throw;
        }
    }
}
