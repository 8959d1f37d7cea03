/*
 * Exposes the application model's exit and terminate operations. Exit relies on a synchronizer
 * that is resolved from the IoC container once, when the type is first used.
 */
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Services.Lifetime;

namespace Converters;

internal sealed class ApplicationLifetime : IApplicationModel
{
    private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(23613));

    /// <summary>
    ///     Exit Application
    /// </summary>
    public void Exit()
    {
        // WPF requires Shutdown to run on the dispatcher thread, so the call is marshalled onto
        // the main thread.
        synchronizer.InvokeOnMainThread(static () => global::System.Windows.Application.Current.Shutdown());
    }

    /// <summary>
    ///     Shutdown/Terminate Application
    /// </summary>
    public void Shutdown()
    {
        Bootstrap.ShutDown();
    }
}
