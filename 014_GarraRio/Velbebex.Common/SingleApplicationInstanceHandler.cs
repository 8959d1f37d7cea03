using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Velbebex.Interop.Common.SingleApplicationInstanceHandling
{
    public sealed class StartUpEventArgs : EventArgs
    {
        public StartUpEventArgs(string[] args)
        {
            Args = args;
        }

        public string[] Args { get; }
    }

    /// <summary>
    ///     Keeps one running instance per user: the first instance owns a named mutex and listens on a named
    ///     pipe; a later instance hands its command line to it through the pipe and ends.
    /// </summary>
    public sealed class SingleApplicationInstanceHandler : IDisposable
    {
        private static readonly string Name = $"GarraRio7-{Environment.UserName}";
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private Mutex mutex;

        /// <summary>Whether every start goes to the running instance, also one without a file to open.</summary>
        public static bool SingleInstanceLimitActive { get; set; }

        /// <summary>Raised (on a background thread) with the command line of each later instance.</summary>
        public event EventHandler<StartUpEventArgs> NewInstanceStarted;

        public bool HasExistingInstance()
        {
            if (mutex != null)
                return false;

            return Mutex.TryOpenExisting(Name, out var existing) && Release(existing);
        }

        /// <summary>
        ///     Becomes the running instance and returns true, or, when another instance runs, hands it
        ///     <paramref name="args" /> and returns false.
        /// </summary>
        public bool Start(string[] args)
        {
            mutex = new Mutex(true, Name, out var createdNew);
            if (createdNew)
            {
                Task.Run(Listen);
                return true;
            }

            mutex.Dispose();
            mutex = null;
            Send(args);
            return false;
        }

        public void Dispose()
        {
            stop.Cancel();
            mutex?.Dispose();
        }

        private static bool Release(Mutex existing)
        {
            existing.Dispose();
            return true;
        }

        private static void Send(string[] args)
        {
            using var client = new NamedPipeClientStream(".", Name, PipeDirection.Out);
            client.Connect(5000);
            using var writer = new BinaryWriter(client);
            writer.Write(args.Length);
            foreach (var arg in args)
                writer.Write(arg);
        }

        private async Task Listen()
        {
            while (!stop.IsCancellationRequested)
            {
                using var server = new NamedPipeServerStream(Name, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await server.WaitForConnectionAsync(stop.Token);
                    using var reader = new BinaryReader(server);
                    var args = new string[reader.ReadInt32()];
                    for (var i = 0; i < args.Length; i++)
                        args[i] = reader.ReadString();
                    NewInstanceStarted?.Invoke(this, new StartUpEventArgs(args));
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
