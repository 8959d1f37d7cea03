namespace Velbebex.Automotive.OBD;
public enum ObdiiDataRequestType
{
    Normal,
    LiveFeedbackDuringEditing
}
