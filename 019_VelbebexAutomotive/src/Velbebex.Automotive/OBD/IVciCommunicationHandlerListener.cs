/*
 * Listener with a single no-argument method that signals a changed capturing list.
 */
namespace Velbebex.Automotive.OBD;

public interface IVciCommunicationHandlerListener
{
    void CapturingListUpdated();
}
