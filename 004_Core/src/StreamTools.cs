using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace QuavoRix.Streams;

/// <summary>
/// Stream wrapper. Calls an action after the stream it wraps has been disposed (even if exception occurs in Dispose method).
/// </summary>
public partial class DisposeActionStream : WrapperBaseStream
{
    private Action<Stream>? _afterStreamDisposedAction;
    private AfterStreamDisposedCallback? _afterStreamWasDisposedCallback;
    protected override void Dispose(bool disposing)
    {
        // Clearing WrappedStream first makes a repeated Dispose skip this block. It also keeps the
        // base class from disposing the stream a second time.
        if (disposing && WrappedStream != null)
        {
            Stream stream = WrappedStream;

            WrappedStream = null!;
            bool isCallbackErrorProcessed = false;
            bool isExceptionHandled = false;

            try
            {
                stream.Dispose();
            }
            catch (Exception ex)
            {
                // On failure the callback sees the exception before the after-dispose action runs.
                // It may set isExceptionHandled to suppress the rethrow.
                if (_afterStreamWasDisposedCallback != null)
                {
                    isCallbackErrorProcessed = true;
                    _afterStreamWasDisposedCallback(stream, ex, ref isExceptionHandled);
                }
                if (!isExceptionHandled)
                    throw;
            }
            finally
            {
                // Runs whether or not disposing threw.
                if (_afterStreamDisposedAction == null)
                {
                }
                else
                {
                    _afterStreamDisposedAction(stream);
                }
            }
            // On success the callback gets a null exception and runs after the action. So whether
            // it runs before or after the action depends on the outcome.
            if ((!isCallbackErrorProcessed) && (_afterStreamWasDisposedCallback != null))
                _afterStreamWasDisposedCallback(stream, null, ref isExceptionHandled);
        }
        base.Dispose(disposing);
    }
}

/// <summary>
/// Tools for converting string to a MemoryStream.
/// </summary>
public static class StreamTools
{
    /// <summary>
    /// Converts a string into a MemoryStream.
    /// </summary>
    /// <param name="value">String value to convert.  If this value is null, an empty MemoryStream is created.</param>
    /// <param name="encoding">If specified defines how the string is encoded.  If not specified, the global default encoding is UTF8.</param>
    public static MemoryStream ToMemoryStream(this string value, Encoding? encoding = null)
    {
        // A null string yields an empty stream of length 0.
        if (value == null)
            value = string.Empty;

        if (encoding == null)
            encoding = Encoding.UTF8;

        // The stream wraps the array directly: it is writable but cannot grow, starts at position
        // 0 and has no byte order mark. For example, "é" in UTF-8 gives length 2.
        return new MemoryStream(encoding.GetBytes(value));
    }
}

/// <summary>
/// Wraps a stream and (hides the original stream from use).
/// </summary>
public abstract class WrapperBaseStream : Stream
{
    /// <summary>
    /// When false, the caller keeps ownership of the wrapped stream and must dispose it.
    /// </summary>
    private bool _disposeOfWrappedStreamOnDispose = false;
    private Stream? _wrappedStream;

    protected WrapperBaseStream(Stream wrappedStream, bool disposeOfWrappedStreamOnDispose)
    {
        _disposeOfWrappedStreamOnDispose=disposeOfWrappedStreamOnDispose;
        _wrappedStream = wrappedStream;
    }

    public override bool CanRead => WrappedStream.CanRead;
    public override bool CanSeek => WrappedStream.CanSeek;
    public override bool CanWrite => WrappedStream.CanWrite;
    public override long Length => WrappedStream.Length;
    public override long Position { get => WrappedStream.Position; set => WrappedStream.Position = value; }
    protected Stream WrappedStream { get => _wrappedStream!; set => _wrappedStream=value; }

    public override void Flush() => WrappedStream.Flush();
    public override long Seek(long offset, SeekOrigin origin) => WrappedStream.Seek(offset, origin);
    public override void SetLength(long value) => WrappedStream.SetLength(value);
    public override int Read(byte[] buffer, int offset, int count) => WrappedStream.Read(buffer, offset, count);
    public override void Write(byte[] buffer, int offset, int count) => WrappedStream.Write(buffer, offset, count);
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Skipped when a subclass has already cleared WrappedStream.
        if (disposing && _disposeOfWrappedStreamOnDispose && (WrappedStream != null))
        {
            Stream wrappedStream = WrappedStream;

            wrappedStream.Dispose();
        }
    }
}
