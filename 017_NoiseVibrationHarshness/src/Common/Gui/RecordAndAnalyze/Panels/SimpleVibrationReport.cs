/*
 * Extends a ListView so it draws its own column headers, including headers whose text is split
 * into differently colored segments, and can render its rows as a table onto any Graphics for
 * printing. Print copies the column titles and each item's subitem texts into a temporary
 * DataTable. It hands that table to a TableRenderer with small standard fonts and places it at the
 * left of the bounds, or centered horizontally, according to the alignment stored by
 * SetHeaderAlignment. TextColorPair holds one segment's text and color, and ColoredColumnHeader
 * keeps the sequence of segments that the header drawing handler paints.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.SimpleVibrationReport;
using Velbebex.Common.Controls;
using Velbebex.Common.Drawing;

using BrivaVik;

/// <summary>
/// A customized <see cref="ListView"/> with callbacks to help print
/// the content of the control and helper methods to style the content.
/// </summary>
internal sealed class PrintableListView : ListView, IPrintable
{
   #region Properties
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public int Page { get; set; }
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public int PrintHeight { get; set; }
   #endregion
   #region Constructors
   public PrintableListView()
   {
      OwnerDraw = true;
      View = View.Details;

      // handle painting
      DrawItem += static (_, e) => e.DrawDefault = true;
      DrawSubItem += static (_, e) => e.DrawDefault = true;

      // Printed tables start left-aligned until SetHeaderAlignment changes this.
      tableAlignment = HorizontalAlignment.Left;
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
      // Without this style, OnNotifyMessage below would not be called.
      SetStyle(ControlStyles.EnableNotifyMessage, true);
      DrawColumnHeader += HandleColumnHeaderDrawing;
   }
   #endregion
   #region Methods
   /// <summary>
   /// Sets the horizontal alignment of the printed table.
   /// </summary>
   public void SetHeaderAlignment(HorizontalAlignment alignment)
   {
      tableAlignment = alignment;
   }

   public int MeasureTextWidth(string text)
   {
      // A temporary Graphics from the control is used for measuring and disposed right after; the
      // width is truncated to an int.
      using var graphics = CreateGraphics();
      return (int)graphics.MeasureString(text, Font).Width;
   }

   public void Print(Graphics graphics, Rectangle bounds)
   {
      // create the table model from list view items
      var table = new DataTable(Name);

      try
      {
         for (var index = 0; index < Columns.Count; ++index)
         {
            table.Columns.Add(Columns[index].Text, typeof(string));
         }

         foreach (ListViewItem item in Items)
         {
            // The row array is sized by the item's own subitem count; an item that yields no texts
            // is not added as a row.
            var rowItems = new string[item.SubItems.Count];
            var itemIndex = 0;

            foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
            {
               rowItems[itemIndex++] = subItem.Text;
            }

            if (itemIndex > 0)
            {
               table.Rows.Add(rowItems);
            }
         }

         using var normalFont = Velbebex.Common.Drawing.Fonts.StandardFont(StandardFontSize.Small);
         using var headerFont = Velbebex.Common.Drawing.Fonts.StandardFont(StandardFontSize.Small, FontStyle.Bold);
         var renderer = new TableRenderer(graphics, table, normalFont, headerFont);

         // Caps each printed column at a sixth of the available width, for example 100 pixels for
         // bounds 600 wide.
         renderer.SetLimitedColumnWidth(bounds.Width / 6);

         switch (tableAlignment)
         {
            case HorizontalAlignment.Center:
               // For bounds with Left 50 and Width 600, the center is 350; a table 400 wide is
               // then shifted to x = 150.
               var offsetX = bounds.Left + bounds.Width / 2;
               var size = renderer.Size();
               renderer.TranslateTransform(offsetX - size.Width / 2, bounds.Top);
               break;
            default:
               renderer.TranslateTransform(bounds.Left, bounds.Top);
               break;
         }

         // Draws every row from the first to the last; an empty table passes an end index of -1.
         renderer.Draw(0, table.Rows.Count - 1);
      }
      finally
      {
         // The table is disposed even if rendering throws.
         table.Dispose();
      }
   }

   protected override void OnNotifyMessage(Message notification)
   {
      // Notifications with message code 0x1C are dropped here; all others reach the base handling.
      if (notification.Msg != 0x1C)
      {
         base.OnNotifyMessage(notification);
      }
   }

   private void HandleColumnHeaderDrawing
   (
      object sender,
      DrawListViewColumnHeaderEventArgs arguments
   )
   {
      arguments.DrawBackground();

      using StringFormat format = new StringFormat
      {
         LineAlignment = StringAlignment.Center
      };

      // Maps the header's own text alignment onto the string format; a null header keeps the
      // default alignment.
      if (arguments.Header is null is not true)
      {
         switch (arguments.Header.TextAlign)
         {
            case HorizontalAlignment.Left:
               format.Alignment = StringAlignment.Near;
               break;
            case HorizontalAlignment.Right:
               format.Alignment = StringAlignment.Far;
               break;
            case HorizontalAlignment.Center:
               format.Alignment = StringAlignment.Center;
               break;
         }
      }

      if (arguments.Header is ColoredColumnHeader textColorColumnHeader)
      {
         var bounds = arguments.Bounds;

         foreach (var textColorPair in textColorColumnHeader.GetSegments())
         {
            using var brush = new SolidBrush(textColorPair.Color);

            arguments.Graphics.DrawString(
               textColorPair.Text,
               Font,
               brush,
               bounds,
               format);

            // Each segment starts where the measured width of the previous one ends. Bounds is a
            // local copy of the Rectangle struct, so the event's bounds stay unchanged.
            bounds.X += (int)arguments.Graphics.MeasureString(textColorPair.Text, Font).Width;
         }
      }
      else if (arguments.Header is not null)
      {
         // Ordinary headers are drawn in black with the list's font.
         arguments.Graphics.DrawString(
            arguments.Header.Text,
            Font,
            System.Drawing.Brushes.Black,
            arguments.Bounds,
            format);
      }
   }
   #endregion
   #region Fields
   private HorizontalAlignment tableAlignment;
   #endregion
}

/// <summary>
/// A <see cref="ColumnHeader"/> with text painted in different colors.
/// </summary>
internal sealed class ColoredColumnHeader : ColumnHeader
{
   #region Methods
   public IEnumerable<TextColorPair> GetSegments()
   {
      // Returns the stored sequence as it was passed to SetSegments.
      return texts;
   }

   public void SetSegments(IEnumerable<TextColorPair> texts)
   {
      this.texts = texts;
   }
   #endregion
   #region Fields
   private IEnumerable<TextColorPair> texts;
   #endregion
}

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.SimpleVibrationReport
{
   /// <summary>
   /// A <see cref="string"/> with associated <see cref="Color"/>.
   /// </summary>
   public record TextColorPair
   {
      #region Properties

      public required string Text { get; init; }
      /// <summary>
      /// Unlike Text, Color can still be changed after the pair is created.
      /// </summary>
      public required Color Color { get; set; }
      #endregion
   }
}
