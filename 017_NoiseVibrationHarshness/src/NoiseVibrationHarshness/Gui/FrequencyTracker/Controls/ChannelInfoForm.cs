/*
 * Lists per-channel summaries taken from the interface manager, both on screen and on a printed
 * page. SetupChannelSummary keeps one ChannelInfoItem row per channel in a single-column table and
 * refills every row from GetChannelSummary. Print draws the same summaries straight onto a
 * Graphics area as a grid with up to five channels per row. Both paths read the channel count from
 * the interface manager each time they run, so they follow the current channel set.
 */
using System.Drawing;
using System.Windows.Forms;
using BrivaVik;
using System;
using System.ComponentModel;
using Velbebex.Collections;
using NoiseVibrationHarshness.DataTypes;
using Velbebex.Common.Drawing;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
    /// <summary>
    /// A class for showing information about the channels.
    /// </summary>
    public class ChannelInfoForm : UserControl, IPrintable
    {
        /// <summary>
        /// A link to the tabs.
        /// </summary>
        private readonly InterfaceManager interfaceManager;

        /// <summary>
        /// The page number for UI.
        /// </summary>
        private int page;

        private int printHeight;

        private IContainer components;

        private TableLayoutPanel stackLayoutPanel;

        internal ChannelInfoForm(InterfaceManager interfaceManager)
        {
            this.interfaceManager = interfaceManager;
            this.InitializeComponent();

            // Only allow vertical scrolling
            this.AutoScroll = false;
            this.HorizontalScroll.Enabled = false;
            this.HorizontalScroll.Visible = false;
            this.HorizontalScroll.Maximum = 0;
            this.AutoScroll = true;
        }

        /// <summary>
        /// The page number for UI.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Page
        {
            get { return this.page; }
            set { this.page = value; }
        }

        /// <summary>
        /// The height of the print area.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PrintHeight
        {
            get { return this.printHeight; }
            set { this.printHeight = value; }
        }

        public int ChannelCount => this.interfaceManager.ChannelCount;

        /// <summary>
        /// Prints to a graphics object at a given point.
        /// </summary>
        public void Print(Graphics g, Rectangle area)
        {
            Font font = Fonts.StandardFont(11);

            // Structure dimensions
            int lineSize = 20;
            int x = area.X;
            int y = area.Y;

            const int MaxChannelsPerPage = 5;

            // Divide stuff by the number of channels
            double availableClumpWidth = area.Width;
            // A single channel may use the full width; two or more always divide the width by
            // five, so a 1000-wide area gives 200-wide columns even for two channels.
            if (this.interfaceManager.ChannelCount > 1)
            {
                availableClumpWidth /= MaxChannelsPerPage;
            }

            int clumpWidth = (int)availableClumpWidth;
            // This is the height of the notes rectangle. With a 1000-high area and more than five
            // channels it is (1000 - 600 - 20) / 5 = 76; with five or fewer it is 1000 - 120 - 6 =
            // 874.
            int clumpHeight = this.interfaceManager.ChannelCount > MaxChannelsPerPage
                ? (area.Height - (6 * lineSize * MaxChannelsPerPage) - lineSize) / MaxChannelsPerPage
                : area.Height - (6 * lineSize) - 6;

            for (int i = 0; i < this.interfaceManager.ChannelCount; ++i)
            {
                ChannelSummary thisSummary = this.interfaceManager.GetChannelSummary(i);

                // Within a column, the info goes on the first line and the optional orientation on
                // the second. The location sits five lines down and the notes wrap inside a
                // rectangle starting six lines down.
                g.DrawString(thisSummary.ChannelInfo, font, Brushes.Black, new Point(x, y));
                if (thisSummary.DisplayOrientation)
                {
                    g.DrawString(thisSummary.Orientation, font, Brushes.Black, new Point(x, y + lineSize));
                }
                g.DrawString(thisSummary.Location, font, Brushes.Black, new Point(x, y + (MaxChannelsPerPage * lineSize)));

                Rectangle bounds = new Rectangle(x, y + (6 * lineSize), clumpWidth, clumpHeight);
                g.DrawString(thisSummary.Notes, font, Brushes.Black, bounds);

                // After each fifth channel, drawing returns to the left edge and moves down by
                // height / 5 - 12, which is 188 for a 1000-high area.
                if ((i + 1) % MaxChannelsPerPage != 0)
                {
                    x += clumpWidth;
                    continue;
                }

                x = area.X;
                y += (area.Height / 5) - 12;
            }
        }

        /// <summary>
        /// Sets up the channel summary.
        /// </summary>
        internal void SetupChannelSummary()
        {
            TableLayoutControlCollection controls = this.stackLayoutPanel.Controls;
            int nControlCount = this.interfaceManager.ChannelCount;

            // New rows are appended at the next free row index, and surplus rows are removed from
            // the end and disposed. After both loops, the row count matches the channel count.
            while (controls.Count < nControlCount)
            {
                ChannelInfoItem item = new ChannelInfoItem();
                controls.Add(item, 0, controls.Count);
            }

            while (controls.Count > nControlCount)
            {
                Control toRemove = controls[controls.Count - 1];
                controls.RemoveAt(controls.Count - 1);
                toRemove?.Dispose();
            }

            for (int i = 0; i < nControlCount; ++i)
            {
                ChannelSummary sum = this.interfaceManager.GetChannelSummary(i);
                // A row holding some other control type is left unchanged.
                if (controls[i] is not ChannelInfoItem item)
                {
                    continue;
                }

                item.SetChannelInfo(sum);
            }
            // The panel grows and shrinks with its rows. The form's 100-pixel maximum height still
            // caps the result, so any taller content is reached by vertical scrolling.
            this.Size = this.stackLayoutPanel.Size;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.stackLayoutPanel = new TableLayoutPanel();
            this.SuspendLayout();
            //
            // stackLayoutPanel
            //
            this.stackLayoutPanel.AutoSize = true;
            this.stackLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.stackLayoutPanel.ColumnCount = 1;
            this.stackLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.stackLayoutPanel.Location = new Point(0, 0);
            this.stackLayoutPanel.Name = "stackLayoutPanel";
            this.stackLayoutPanel.RowCount = 1;
            this.stackLayoutPanel.RowStyles.Add(new RowStyle());
            this.stackLayoutPanel.Size = new Size(0, 0);
            this.stackLayoutPanel.TabIndex = 0;
            //
            // ChannelInfoForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.stackLayoutPanel);
            this.MaximumSize = new Size(0, 100);
            this.Name = "ChannelInfoForm";
            this.Size = new Size(200, 100);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
