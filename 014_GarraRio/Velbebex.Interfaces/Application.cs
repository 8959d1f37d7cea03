using System;
using System.Reactive.Disposables;

namespace Velbebex.Interfaces.Application
{
    /// <summary>Subscriptions that live as long as the application and are disposed when it shuts down.</summary>
    public interface IApplicationDisposables
    {
        void Add(IDisposable disposable);
    }

    public sealed class ApplicationDisposables : IApplicationDisposables, IDisposable
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public void Add(IDisposable disposable) => disposables.Add(disposable);

        public void Dispose() => disposables.Dispose();
    }
}

namespace Velbebex.Interfaces.Diagnostics
{
    /// <summary>Handles an exception that work on the synchronizer threw; true when it is dealt with.</summary>
    public interface ISynchronizedExceptionHandler
    {
        bool Handle(Exception exception);
    }
}

namespace Velbebex.Interfaces
{
    /// <summary>Tells when the system resumes from suspension.</summary>
    public interface ISleepNotifier
    {
        event Action<bool> Wake;
    }
}

namespace Velbebex.Interfaces.Analytics
{
    using Velbebex.Interfaces.Graphing.Graph;

    /// <summary>What the analytics events say about the machine and the window.</summary>
    public interface IEnvironment
    {
        string CharacterSet { get; }
        string FlashVersion { get; }
        string IpAddress { get; }
        bool? JavaEnabled { get; }
        string LanguageCode { get; }
        uint ScreenColorDepth { get; }
        uint ScreenHeight { get; }
        uint ScreenWidth { get; }
        uint ViewportHeight { get; }
        uint ViewportWidth { get; }
        ColourFormat ColourFormat { get; }
    }
}

namespace Velbebex.Interfaces.Graphing.Graph
{
    /// <summary>Byte order of the pixels of a drawn image.</summary>
    public enum ColourFormat
    {
        Rgba,
        Bgra
    }
}
