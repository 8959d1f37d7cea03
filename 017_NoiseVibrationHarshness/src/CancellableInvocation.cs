/*
 * Pairs a delegate with the request it serves so callers can run the work or cancel the request;
 * equality and hashing use only a unique id taken from a shared static counter.
 */
using System.Threading;
using System.Windows.Forms;

internal sealed class CancellableInvocation
{
    private static long lastId;

    private MethodInvoker method;
    private NoiseVibrationHarshness.Request request;
    private readonly long id;

    public CancellableInvocation(MethodInvoker method, NoiseVibrationHarshness.Request request)
    {
        this.method = method;
        this.request = request;
        // Atomic increment keeps ids distinct even when instances are built on several threads.
        this.id = Interlocked.Increment(ref lastId);
    }

    public void Invoke()
    {
        this.method.Invoke();
    }

    public void Cancel()
    {
        this.request.Cancel();
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj))
            return true;

        var other = obj as CancellableInvocation;
        if (other == null)
            return false;

        return Equals(this.id, other.id);
    }

    public override int GetHashCode() => this.id.GetHashCode();
}
