/*
 * Event data that carries one message string fixed at construction.
 */
namespace MelnoZa.Common;

public class MessageEventArgs : EventArgs
{
    public MessageEventArgs(string message)
    {
        Message = message;
    }

    public string Message { get; }
}
