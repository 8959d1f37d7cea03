using System;
using System.Windows.Forms;

namespace PropshaftBalancing;

// Which rows of the settings the configuration editor shows for the choices made.
public partial class BalanceSelection
{
    private const int CircumferenceRow = 8;
    private const int LocationsRow = 10;
    private const int SplitWeightsRow = 11;
    private const int MaxNutsRow = 13;
    private const int Locations2Row = 14;
    private const int NumberingDirection2Row = 15;

    /// <summary>
    /// Shows the circumference when angles are shown as lengths round the shaft or the imbalance unit needs the
    /// diameter (gram-millimetres, gram-centimetres).
    /// </summary>
    private void cbDisplayMode_SelectedIndexChanged(object sender, EventArgs e)
    {
        AddSettingsRowStyles();
        HideShowSettingsRow(CircumferenceRow, cbDisplayMode.SelectedIndex == 1 || cbUnit.SelectedIndex > 0);
    }

    /// <summary>
    /// Shows the settings of the weight style chosen: positions and split weights for nuts, the second plane for
    /// dual nuts, the most weights on one position for all but the jubilee clip.
    /// </summary>
    private void InvokeOnClickHideStartingPointNumber()
    {
        AddSettingsRowStyles();
        var nut = rbStartingPointNut.Checked || rbDualNut.Checked;
        HideShowSettingsRow(LocationsRow, nut);
        HideShowSettingsRow(SplitWeightsRow, nut);
        HideShowSettingsRow(MaxNutsRow, !rbJubileClip.Checked);
        HideShowSettingsRow(Locations2Row, rbDualNut.Checked);
        HideShowSettingsRow(NumberingDirection2Row, rbDualNut.Checked);
    }

    /// <summary>Gives each row of the settings a style of its own (the resources give only how many rows there are).</summary>
    private void AddSettingsRowStyles()
    {
        while (tlpnlSettings.RowStyles.Count < tlpnlSettings.RowCount)
        {
            tlpnlSettings.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        }
    }
}
