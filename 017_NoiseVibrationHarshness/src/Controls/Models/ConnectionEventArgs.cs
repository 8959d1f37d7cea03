/// <summary>
/// Holds a message number, the message number that was expected, and a window location as event
/// data. Each value comes from the primary constructor into a mutable field, and its set method
/// lets any holder replace it after the event args are created.
/// </summary>
internal sealed class ConnectionEventArgs(
    int messageNumber,
    int expectedMessageNumber,
    Point windowLocation)
    : EventArgs
{
    private int _messageNumber = messageNumber;

    private int _expectedMessageNumber = expectedMessageNumber;

    private Point _windowLocation = windowLocation;
    
    public int GetMessageNumber()
    {
        return _messageNumber;
    }

    public void SetMessageNumber(int value)
    {
        _messageNumber = value;
    }

    public int GetExpectedMessageNumber()
    {
        return _expectedMessageNumber;
    }

    public void SetExpectedMessageNumber(int value)
    {
        _expectedMessageNumber = value;
    }

    public Point GetWindowLocation()
    {
        return _windowLocation;
    }

    public void SetWindowLocation(Point value)
    {
        _windowLocation = value;
    }
}
