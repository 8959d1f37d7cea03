/*
 * Exposes a getter delegate as Value, calling it on every read.
 */
namespace QuavoRix;

public class ReadOnlyProperty<T>
{
    private readonly Func<T> readProperty;

    public ReadOnlyProperty(Func<T> readPropertyFunction)
    {
        readProperty = readPropertyFunction;
    }

    public T Value => readProperty();
}
