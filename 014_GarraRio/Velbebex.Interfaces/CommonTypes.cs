using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Velbebex.Common.Interfaces
{
    /// <summary>Puts text or an image on the system clipboard.</summary>
    public interface IClipboard
    {
        void SetText(string toWrite);

        void SetImage(Velbebex.Common.Types.Drawing.Interfaces.IImage toWrite);
    }

    /// <summary>A sound that can be played once and tells when it has finished.</summary>
    public interface ISound : IDisposable
    {
        event Action PlaybackCompleted;

        void Play();

        void Stop();
    }

    /// <summary>Creates the sounds of the action callbacks.</summary>
    public interface ISoundFactory
    {
        ISound CreateFromFile(string filePath);

        ISound CreateFromResource(string resourceKey);
    }
}

namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>An image of 32-bit BGRA pixels, row by row.</summary>
    public interface IImage : IDisposable
    {
        int Width { get; }

        int Height { get; }

        byte[] GetPixelData();
    }
}

namespace Velbebex.Common.Localisation
{
    /// <summary>The locales of the system, most preferred first.</summary>
    public interface ISystemLocaleResolver
    {
        string[] Locales { get; }
    }
}

namespace Velbebex.Common.Types.Messaging
{
    public enum MessageType
    {
        Information,
        Question,
        Warning,
        Error
    }
}

namespace Velbebex.Common.Types.Tracer
{
    /// <summary>The application's log: lines go to the trace listeners and to the log file once it is set up.</summary>
    public static class ReactiveTracer
    {
        public static TextWriterTraceListener TraceListener { get; private set; }

        /// <summary>Writes the log to <paramref name="path" /> from now on.</summary>
        public static void LogTo(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            TraceListener = new TextWriterTraceListener(path) { TraceOutputOptions = TraceOptions.DateTime };
            Trace.Listeners.Add(TraceListener);
            Trace.AutoFlush = true;
        }

        public static void WriteLine(TraceLevel level, string message)
        {
            WriteLine(level, "GarraRio", message);
        }

        public static void WriteLine(TraceLevel level, string category, string message)
        {
            Trace.WriteLine($"{DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture)} {level} {message}", category);
        }
    }
}

namespace Velbebex.Interfaces.DalDefinitions.Probes
{
    /// <summary>Whether a powered probe gets the power it needs from the device.</summary>
    public enum ProbePowerState
    {
        Unpowered,
        Powered,
        UnderPowered
    }
}
