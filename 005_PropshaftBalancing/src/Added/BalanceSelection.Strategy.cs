using System.Windows.Forms;

namespace PropshaftBalancing;

// The two forms the plug-in chooses a configuration with.
public partial class BalanceSelection
{
    /// <summary>Shows the configuration editor: OK with the edited configuration, Cancel otherwise.</summary>
    public DialogResult ShowUi(IWin32Window owner) => ShowDialog(owner);
}

public partial class OemBalanceSelection : BalanceSelectionStrategy
{
    /// <summary>
    /// Shows the OEM menu: OK with the configuration chosen, Yes when an advanced category asks for the
    /// configuration editor (Retry from the menu), Cancel otherwise.
    /// </summary>
    public DialogResult ShowUi(IWin32Window owner)
    {
        var result = ShowDialog(owner);
        return result == DialogResult.Retry ? DialogResult.Yes : result;
    }
}
