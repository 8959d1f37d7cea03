using Velbebex.Wpf.Definitions;

namespace GarraRio.Wpf.Controls.Buttons;

/// <summary>
/// This is a simple class designed to capture the look and feel of the standard GarraRio Delete Lozenge Button.
/// </summary>
/// <seealso cref="UpDownImageButton" />
internal sealed class DeleteLozengeButton : UpDownImageButton
{
    #region Methods

    public DeleteLozengeButton()
    {
        IconResourceId = Icons24.Deletelozenge24;
        // Fixed image size, so every delete lozenge is drawn 53 wide by 12 high.
        ImageWidth  = 53;
        ImageHeight = 12;
    }

    #endregion
}
