/// <summary>
/// Base of the processors that follow the signal blocks of a running capture.
/// </summary>
internal abstract class SignalProcessorBase
{
}
