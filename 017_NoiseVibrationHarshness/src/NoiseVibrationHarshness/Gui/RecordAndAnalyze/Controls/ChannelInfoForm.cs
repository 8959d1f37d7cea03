/*
 * A scrollable control that lists one ChannelInfoItem per configured channel and prints the same
 * channel summaries. SyncChannelItems matches the item count to the manager's configuration count
 * and refreshes each item. Print draws every summary straight into a rectangle, two channels per
 * row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.DataTypes;
using Velbebex.Collections;
using Velbebex.Common.Drawing;

using BrivaVik;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls
{
  public class ChannelInfoForm : UserControl, IPrintable
  {
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int Page { get; set; }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int PrintHeight { get; set; }

    private readonly InterfaceManager fNvhManager;

    private IContainer components;

    private TableLayoutPanel fTableLayoutPanel;

    internal ChannelInfoForm(InterfaceManager nvhManager)
    {
      fNvhManager = nvhManager;

      InitializeComponent();

      // Horizontal scrolling is disabled while AutoScroll is off, then AutoScroll is turned back
      // on, leaving only vertical scrolling.
      AutoScroll = false;
      HorizontalScroll.Enabled = false;
      HorizontalScroll.Visible = false;
      HorizontalScroll.Maximum = 0;
      AutoScroll = true;
    }

    public int NvhBoxConfigurationCount => fNvhManager.NvhBoxConfigurationCount;

    public void Print(Graphics g, Rectangle area)
    {
      Font f1 = Fonts.StandardFont(11);
      int yGap = 41;
      int x = area.X;
      int y = area.Y;
      int x2 = fNvhManager.NvhBoxConfigurationCount <= 1 ? area.Width : area.Width / 2;
      // With more than two channels the page holds two rows, so a height of 1000 gives a notes
      // height of (1000 - 492 - 41) / 2 = 233. Otherwise it gives 1000 - 246 - 47 = 707.
      int y3 = fNvhManager.NvhBoxConfigurationCount > 2 ? (area.Height - 6 * yGap * 2 - 41) / 2 : area.Height - 6 * yGap - 47;

      for (int channel = 0; channel < fNvhManager.NvhBoxConfigurationCount; channel++)
      {
        ChannelSummary summary = fNvhManager.GetChannelSummary(channel);

        g.DrawString(summary.ChannelInfo, f1, Brushes.Black, new Point(x, y));
        
        if (summary.DisplayOrientation)
        {
          g.DrawString(summary.Orientation, f1, Brushes.Black, new Point(x, y + yGap));
        }

        g.DrawString(summary.Location, f1, Brushes.Black, new Point(x, y + 2 * yGap));

        Rectangle rect = new(x, y + 6 * yGap, x2, y3);

        g.DrawString(summary.Notes, f1, Brushes.Black, rect);

        // Even channels step right one column, and odd ones step back left and down half the page,
        // so channels 0 and 1 fill the top row and channels 2 and 3 the next.
        if (channel % 2 == 0)
        {
          x += x2;
        }
        else
        {
          x -= x2;
          y += area.Height / 2 - 12;
        }
      }
    }

    internal void SyncChannelItems()
    {
      TableLayoutControlCollection controls = fTableLayoutPanel.Controls;
      int d = fNvhManager.NvhBoxConfigurationCount;

      while (controls.Count < d)
      {
        var control = new ChannelInfoItem();
        // New items go in column 0 at the next free row.
        controls.Add(control, 0, controls.Count);
      }

      while (controls.Count > d)
      {
        Control? control = controls[controls.Count - 1];
        controls.RemoveAt(controls.Count - 1);
        control?.Dispose();
      }

      for (int index = 0; index < d; index++)
      {
        // A control that is not a ChannelInfoItem gives null and is skipped.
        var infoItem = controls[index] as ChannelInfoItem;
        ChannelSummary channelSummary = fNvhManager.GetChannelSummary(index);

        infoItem?.ShowChannelSummary(channelSummary);
      }

      Size = fTableLayoutPanel.Size;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        components?.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      fTableLayoutPanel = new TableLayoutPanel();
      SuspendLayout();
      // 
      // fTableLayoutPanel
      // 
      fTableLayoutPanel.AutoSize = true;
      fTableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      fTableLayoutPanel.ColumnCount = 1;
      fTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      fTableLayoutPanel.Location = new Point(0, 0);
      fTableLayoutPanel.Name = "tableLayoutPanel1";
      fTableLayoutPanel.RowCount = 1;
      fTableLayoutPanel.RowStyles.Add(new RowStyle());
      fTableLayoutPanel.Size = new Size(0, 0);
      fTableLayoutPanel.TabIndex = 0;
      // 
      // ChannelInfoForm
      // 
      AutoScaleDimensions = new SizeF(11F, 9F);
      AutoScaleMode = AutoScaleMode.Font;
      AutoScroll = true;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowAndShrink;
      Controls.Add(fTableLayoutPanel);
      MaximumSize = new Size(0, 456);
      Name = "ChannelInfoForm";
      Size = new Size(6, 6);
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
