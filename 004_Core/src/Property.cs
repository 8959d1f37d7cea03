/*
 * Wraps a getter delegate and a setter delegate so callers read and write through Value, each
 * access running the delegate.
 */
namespace QuavoRix;

public class Property<T>
{
    private readonly Func<T> readProperty;
    private readonly Action<T> writeProperty;

    public Property(Func<T> readPropertyFunction, Action<T> writePropertyFunction)
    {
        readProperty = readPropertyFunction;
        writeProperty = writePropertyFunction;
    }

    public T Value
    {
        get => readProperty();
        set => writeProperty(value);
    }
}
