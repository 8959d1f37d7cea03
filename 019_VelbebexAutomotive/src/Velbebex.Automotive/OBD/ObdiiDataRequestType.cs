/*
 * Two ways to request OBD-II data, with Polling as 0.
 */
namespace Velbebex.Automotive.OBD;
public enum ObdiiDataRequestType
{
    Polling,
    LiveTestingWithoutTrigger
}
