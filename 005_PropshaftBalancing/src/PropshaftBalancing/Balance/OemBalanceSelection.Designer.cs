using System.ComponentModel;
using PropshaftBalancing.Controls;
using Velbebex.Common;
using HC_CommonProperties = MelnoZa.Common.Properties.Resources;

namespace PropshaftBalancing;

partial class OemBalanceSelection
{
    private IContainer components = null;
    private TableLayoutPanel tlpButtonList;

    private void InitializeComponent()
    {
        this.tlpButtonList = new TableLayoutPanel();
        this.SuspendLayout();

        // 
        // tlpButtonList
        // 
        this.tlpButtonList.AutoSize = true;
        this.tlpButtonList.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.tlpButtonList.ColumnCount = 1;
        this.tlpButtonList.ColumnStyles.Add(new ColumnStyle());
        this.tlpButtonList.Location = new System.Drawing.Point(5, 5);
        this.tlpButtonList.Name = "tlpButtonList";
        this.tlpButtonList.RowCount = 1;
        this.tlpButtonList.RowStyles.Add(new RowStyle());
        this.tlpButtonList.Size = new System.Drawing.Size(0, 0);
        this.tlpButtonList.TabIndex = 0;
        // 
        // OemBalanceSelection
        // 
        this.AutoScaleDimensions = new SizeF(13F, 31F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.AutoSize = true;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(215, 385);
        this.Controls.Add(this.tlpButtonList);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "OemBalanceSelection";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
