using System;
using System.IO;

namespace QuavoRix.Streams;

public partial class DisposeActionStream
{
    /// <summary>Wraps <paramref name="stream"/>; <paramref name="afterStreamDisposedAction"/> is called when it is disposed.</summary>
    public DisposeActionStream(Stream stream, Action<Stream> afterStreamDisposedAction)
        : base(stream, true)
    {
        _afterStreamDisposedAction = afterStreamDisposedAction;
    }

    /// <summary>Wraps <paramref name="stream"/>; <paramref name="afterStreamWasDisposedCallback"/> is called after it is disposed, with the exception its disposal threw, if any.</summary>
    public DisposeActionStream(Stream stream, AfterStreamDisposedCallback afterStreamWasDisposedCallback)
        : base(stream, true)
    {
        _afterStreamWasDisposedCallback = afterStreamWasDisposedCallback;
    }
}
