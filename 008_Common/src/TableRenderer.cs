namespace MelnoZa.Common.Controls;

using System.Drawing;
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Velbebex.Common.Drawing;

/// <summary>
/// Class to draw a DataTable on a form
/// </summary>
public class TableRenderer
{
  #region private fields
  private DataTable table;
  /// <summary>
  /// Shared by all instances and used only when the constructor gets no font.
  /// </summary>
  private static readonly Font cellFont = Fonts.StandardFont(10);
  private static readonly Font headerFont = Fonts.StandardFont(10, FontStyle.Bold);
  private readonly Font font;
  private readonly Font titleFont;
  private readonly Dictionary<string, HorizontalAlignment> columnAlignments;
  private Graphics graphics;
  private float offsetY;
  private float offsetX;
  private float cellWidthLimit;
  private bool showHeader;
  #endregion

  #region constructors
  public TableRenderer(Graphics graphics, DataTable data, Font mainFont = null, Font titleFont = null)
  {
    table = data;
    this.font = mainFont ?? cellFont;
    this.titleFont = titleFont ?? headerFont;
    this.columnAlignments = new();
    this.graphics = graphics;
    // GetColumnWidths clamps a column only when this is above zero, so zero or a negative value
    // turns the limit off.
    this.cellWidthLimit = 20;
    this.showHeader = true;
  }
  #endregion
  #region public properties

  public bool ShowHeader { set => this.showHeader = value; }
  /// <summary>
  /// This returns the number of rows in the data table.
  /// </summary>
  public int RowCount => this.table == null ? 0 : this.table.Rows.Count;
  #endregion

  #region public methods

  /// <summary>
  /// The stored offsets are truncated toward zero.
  /// </summary>
  public Point Location => new((int)this.offsetX, (int)this.offsetY);
  /// <summary>
  /// This replaces the offsets instead of adding to them; two calls with 10 leave the offset at 10.
  /// </summary>
  public void TranslateTransform(float dx, float dy)
  {
    this.offsetY = dy;
    this.offsetX = dx;
  }
  /// <summary>
  /// This changes the alignment of the data in the specified column.
  /// </summary>
  public void SetColumnAlignment(string column, HorizontalAlignment alignment)
    => this.columnAlignments[column] = alignment;

  /// <summary> Sets a restriction in the width that any given cell would be allowed to occupy.
  /// Default value is 20, but this can be increased (or decreased) with this call.
  /// </summary>
  /// <param name="width">New width limit of a cell</param>
  public void SetLimitedColumnWidth(float width)
    => this.cellWidthLimit = width;
  /// <summary>
  /// This call is used at the start of a render pass to set the graphics context
  /// </summary>
  /// <param name="graphics">a valid graphics to use for this render pass</param>
  public void SetNewGraphicsContext(Graphics graphics)
  {
    this.graphics = graphics;
  }

  /// <summary>
  /// Returns the minimum size in pixels that a portion of the table that spans from fromRow to
  /// toRow inclusive could render to.  It assumes that the left edge is the top, left corner of the table.
  /// </summary>
  /// <param name="fromRow">(inclusive) starting index of the table rows, assumes leftmost is 0</param>
  /// <param name="toRow">(inclusive) ending index of the table rows</param>
  /// <returns>Size of an area that would allow rendering this part of the table without clipping.  
  /// may not match Size returned by ToSize</returns>
  public Size Size(int fromRow, int toRow)
  {
    var sz = this.SizeF(fromRow, toRow);
    return new Size((int)sz.Width, (int)sz.Height);
  }

  /// <summary>
  /// Returns the minimeum size in pisxels that the whole table would render.  Assumes
  /// that the left edge is the starting point, so we would fill down and off to the right
  /// </summary>
  /// <returns>Size in pixels that the table would render in (no clipping)</returns>
  public Size Size()
  {
    if (this.table == null)
      return new Size();
    // On an empty table toRow is -1, so no rows are measured and only header widths plus
    // separators count.
    return this.Size(0, this.table.Rows.Count - 1);
  }
  /// <summary>
  /// Returns the minimum size in pixels that a portion of the table that spans from fromRow to
  /// toRow inclusive could render to.  It assumes that the left edge is the top, left corner of the table.
  /// </summary>
  /// <param name="fromRow">(inclusive) starting index of the table rows, assumes leftmost is 0</param>
  /// <param name="toRow">(inclusive) ending index of the table rows, assumes leftmost is 0</param>
  /// <returns></returns>
  public SizeF SizeF(int fromRow, int toRow)
  {
    var sizes = this.GetColumnWidths(fromRow, toRow);
    var result = new SizeF();
    for (var i = 0; i < sizes.Length; i++)
    {
      var size = sizes[i];
      result.Width += size.Width;
      // Each column height already sums the header and every row, so the tallest column gives the
      // table height.
      result.Height = Math.Max(result.Height, size.Height);
    }
    return result;
  }
  /// <summary>
  /// Returns the minimeum size in pisxels that the whole table would render.  Assumes
  /// that the left edge is the starting point, so we would fill down and off to the right
  /// </summary>
  /// <returns>Size in pixels that the table would render in (no clipping)</returns>
  public SizeF SizeF()
  {
    if (this.table == null)
      return new SizeF();
    return this.SizeF(0, this.table.Rows.Count - 1);
  }

  public void Draw() 
  { 
    if (this.table != null)
      this.Draw(0,this.table.Rows.Count-1); 
  }

  public void Draw(int fromRow, int toRow)
  {
    if (this.table == null)
      return;
    // Local copies let Draw advance across and down without moving the stored location, so
    // repeated calls start at the same place.
    var offsetX = this.offsetX;
    var offsetY = this.offsetY;
    if (this.showHeader)
    {
      for (var i = 0; i < this.table.Columns.Count; i++)
      {
        if (!this.columnAlignments.TryGetValue(this.table.Columns[i].ColumnName, out var hColAlign))
          hColAlign = HorizontalAlignment.Left;
        // The header uses the same row span as the body so header and cells line up.
        var sizes = this.GetColumnWidths(fromRow, toRow);
        var width = sizes[i].Width;
        DrawCell(this.graphics, this.table.Columns[i].ToString(), Brushes.Black,
              this.titleFont, width,
                new PointF((float)offsetX, (float)offsetY), hColAlign);
        offsetX += width;
      }
      if (this.table.Rows.Count > 0)
      {
        // The header row advances by one line in the body font, and only when the table has rows.
        var size = this.graphics.MeasureString(this.table.Rows[0].ToString(), this.font);
        offsetY += size.Height;
      }
    }
    // Both bounds are inclusive; fromRow above toRow draws the header only.
    for (var i = fromRow; i <= toRow; i++)
    {
      // Every row starts again at the left offset.
      offsetX = this.offsetX;
      for (var j = 0; j < this.table.Columns.Count; j++)
      {
        if (!this.columnAlignments.TryGetValue(this.table.Columns[j].ColumnName, out var hColAlign))
          hColAlign = HorizontalAlignment.Left;
        var sizes = this.GetColumnWidths(fromRow, toRow);
        var width = sizes[j].Width;
        DrawCell(this.graphics, 
          this.table.Rows[i][j]?.ToString()??string.Empty, 
          Brushes.Black, this.font, width,
                  new PointF((float)offsetX, (float)offsetY), hColAlign);
        offsetX += width;
      }
      var size = this.graphics.MeasureString(this.table.Rows[i].ToString(), this.font);
      offsetY += size.Height;
    }
  }
  #endregion

  #region private methods
  private static void DrawCell(Graphics graphics, string text, Brush brush, Font font, float width, PointF location, HorizontalAlignment hAlign)
  {
    // This loop body runs exactly once; the break at its end always exits.
    while (true)
    {
      while (true)
      {
        var sz = graphics.MeasureString(text, font);
        // Each pass leaves the text one character shorter, so the loop ends at the latest when the
        // text is empty.
        if (sz.Width <= width || text.Length == 0)
          break;
        var len = text.Length;
        text = text.Insert(Math.Max(0, text.Length - 5), CommonStrings.doubleClickToAdd)[..(len - 1)];
      }

      if (hAlign != HorizontalAlignment.Left)
      {
        var sz = graphics.MeasureString(text, font);
        switch (hAlign)
        {
          case HorizontalAlignment.Center:
            // Example: a 100 px column with 60 px of text shifts 20 px right.
            location.X += (width - sz.Width) / 2f;
            break;
          default:
            // Any alignment other than Left or Center right-aligns the text against the column
            // edge.
            location.X += width - sz.Width;
            break;
        }
      }

      break;
    }

    graphics.DrawString(text, font, brush, location);


  }
  /// <summary>
  /// Returns a set of sizes that would represent the size of rendering each Column.
  /// The individual size is the max of the header width
  /// and all of the values contained in the given rows of the table.  
  /// </summary>
  /// <returns></returns>
  private SizeF[] GetColumnWidths(int fromRow, int toRow)
  {
    if (this.table == null)
      return Array.Empty<SizeF>();
    var list = new ArrayList();
    for (var column = 0; column < this.table.Columns.Count; column++)
    {
      var localGraphics = this.graphics;
      var analysisGraphics = localGraphics;
      // Without a header the caption has no effect on width or height.
      var size = this.showHeader ? analysisGraphics.MeasureString(this.table.Columns[column].Caption, this.titleFont) : global::System.Drawing.SizeF.Empty;
      for (var row = fromRow; row <= toRow; row++)
      {
        var sz = analysisGraphics.MeasureString(this.table.Rows[row][column].ToString(), this.font);
        // Heights stack down the column; width takes the widest cell.
        size.Height += sz.Height;
        size.Width = Math.Max(size.Width, sz.Width);
        // The clamp runs inside the row loop, so when no rows are measured a wide header caption
        // is not clamped.
        if (this.cellWidthLimit > 0.0f)
          size.Width = Math.Min(size.Width, this.cellWidthLimit);
      }
      // One space is added as a gap. Example: a limit of 20 and a 4 px space give columns at most
      // 24 px wide when rows are measured.
      var separator = analysisGraphics.MeasureString(" ", this.font);
      size.Width += separator.Width;
      list.Add(size);
    }

    return (SizeF[])list.ToArray(typeof(SizeF));
  }
  #endregion
}
