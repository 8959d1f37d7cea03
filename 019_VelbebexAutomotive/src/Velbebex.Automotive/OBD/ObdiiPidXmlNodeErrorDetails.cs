/*
 * Carries the error type and the raw text values from one custom PID XML node that failed to load.
 * Only Type must be set when the object is created. The string properties start empty rather than
 * null.
 */
namespace Velbebex.Automotive.OBD;

public class ObdiiPidXmlNodeErrorDetails
{
    private string _pid = string.Empty;
    private string _formula = string.Empty;
    private string _units = string.Empty;
    private string _description = string.Empty;
    private string _isVisible = string.Empty;

    public required ObdiiCustomXmlErrorType Type { get; set; }
    public string Pid { get => _pid; set => _pid = value; }
    public string Formula { get => _formula; set => _formula = value; }
    public string Units { get => _units; set => _units = value; }
    public string Description { get => _description; set => _description = value; }
    public string IsVisible { get => _isVisible; set => _isVisible = value; }
}
