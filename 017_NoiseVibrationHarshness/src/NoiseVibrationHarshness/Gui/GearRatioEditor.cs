/*
 * Shows one row per gear ratio, with a number label and a NumericUpDown, arranged in a grid of
 * columns inside a single panel, with optional gear and ratio heading labels above each column.
 * The GearRatioCollection calls OnGearRatiosChanged when it changes. That call creates or disposes
 * controls, lays the grid out again and pushes the stored values into the up-downs. Going the
 * other way, an edit in an up-down is written back into the collection. Two flags keep the two
 * directions from feeding each other: raiseEvents is set while an up-down writes into the
 * collection, and IgnoreUpDownValueChangeEvents is set while the collection writes into the
 * up-downs.
 */
#nullable disable
namespace NoiseVibrationHarshness.Gui
{
  using Hellcat.Common.Helpers;
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.Windows.Forms;
  public class GearRatioEditor :
    UserControl
  {
    /// <summary>
    /// Number labels, one per gear, created in step with gearNumericUpDowns; each label's text is
    /// its 1-based position.
    /// </summary>
    private readonly List<Label> gearHeadingLabels;
    /// <summary>
    /// Editors, one per gear; each Tag holds the zero-based index into GearRatios that the editor
    /// writes back to.
    /// </summary>
    private readonly List<NumericUpDown> gearNumericUpDowns;
    /// <summary>
    /// Gear heading labels across the top, one per column that shows headings.
    /// </summary>
    private readonly List<Label> gearHeadingLabels2;
    /// <summary>
    /// Ratio heading labels, kept in the same count as gearHeadingLabels2; the first one's width
    /// can widen every column.
    /// </summary>
    private readonly List<Label> ratioHeadingLabels;
    /// <summary>
    /// True while GearUpDown_ValueChanged is writing into GearRatios, so the echo in
    /// OnGearRatiosChanged is skipped.
    /// </summary>
    private bool raiseEvents;
    private int columnCount;
    private readonly GearRatioCollection gearRatios;
    private int gapBelowHeadings;
    private int verticalGapBetweenGears;
    private int interColumnGap;
    private int numericUpDownWidth;
    private bool showHeadingsOnlyOnFirstColumn;
    private string gearHeadingText;
    private string ratioHeadingText;
    private decimal maximumGearRatioValue;
    private decimal minimumGearRatioValue;
    private decimal gearRatioIncrement;
    private int gearRatioDecimalPlaces;
    private int ratioHeadingX;
    private int numericUpDownX;
    private bool headingsVisible;
    private NumberingDirection numberingDirection;
    private bool ignoreUpDownValueChangeEvents;
    private IContainer components;
    private Panel mainPanel;

    /// <summary>
    /// Defaults are assigned before InitializeComponent, and the collection is created after it,
    /// because the first layout pass reads these fields and needs mainPanel to exist.
    /// </summary>
    public GearRatioEditor()
    {
      gearHeadingLabels = new List<Label>();
      gearNumericUpDowns = new List<NumericUpDown>();
      gearHeadingLabels2 = new List<Label>();
      ratioHeadingLabels = new List<Label>();
      columnCount = 1;
      gapBelowHeadings = 61;
      verticalGapBetweenGears = 13;
      interColumnGap = 85;
      numericUpDownWidth = 311;
      showHeadingsOnlyOnFirstColumn = true;
      gearHeadingText = string.Empty;
      ratioHeadingText = string.Empty;
      maximumGearRatioValue = new decimal(27);
      // Builds 0.1, a value of 1 with scale 1, as the default step.
      gearRatioIncrement = new decimal(1, 0, 0, false, (byte) 1);
      gearRatioDecimalPlaces = 6;
      ratioHeadingX = 114;
      numericUpDownX = 114;
      headingsVisible = true;
      InitializeComponent();
      gearRatios = new GearRatioCollection(this);
      // Moves the panel to the origin, replacing the designer's position, since all item
      // coordinates are computed from the panel's top left.
      mainPanel.Location = new Point(0, 0);
      PerformAddRemoveAndLayoutItems();
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int ColumnCount
    {
      get => columnCount;
      set
      {
        // Values of zero or less are ignored; this also keeps the row and column divisions in
        // layout from dividing by zero.
        if (value <= 0)
          return;
        columnCount = value;
        PerformAddRemoveAndLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public GearRatioCollection GearRatios => gearRatios;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int GapBelowHeadings
    {
      get => gapBelowHeadings;
      set
      {
        gapBelowHeadings = value;
        PerformLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int VerticalGapBetweenGears
    {
      get => verticalGapBetweenGears;
      set
      {
        verticalGapBetweenGears = value;
        PerformLayoutItems();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int InterColumnGap
    {
      get => interColumnGap;
      set
      {
        interColumnGap = value;
        PerformLayoutItems();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int NumericUpDownWidth
    {
      get => numericUpDownWidth;
      set
      {
        // Negative widths are ignored; zero is accepted.
        if (value < 0)
          return;
        numericUpDownWidth = value;
        PerformLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowHeadingsOnlyOnFirstColumn
    {
      get => showHeadingsOnlyOnFirstColumn;
      set
      {
        // Changes how many heading labels exist, so controls are added or removed before the
        // layout pass.
        showHeadingsOnlyOnFirstColumn = value;
        PerformAddRemoveAndLayoutItems();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string GearHeadingText
    {
      get => gearHeadingText;
      set
      {
        gearHeadingText = value;
        PerformUpdateHeadingText();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RatioHeadingText
    {
      get => ratioHeadingText;
      set
      {
        ratioHeadingText = value;
        PerformUpdateRatioHeadingText();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public decimal MaximumGearRatioValue
    {
      get => maximumGearRatioValue;
      set
      {
        maximumGearRatioValue = value;
        PerformUpdateMaximumNumericUpDownValue();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public decimal MinimumGearRatioValue
    {
      get => minimumGearRatioValue;
      set
      {
        minimumGearRatioValue = value;
        PerformUpdateMinimumNumericUpDownValue();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public decimal GearRatioIncrement
    {
      get => gearRatioIncrement;
      set
      {
        gearRatioIncrement = value;
        PerformUpdateNumericUpDownIncrement();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int GearRatioDecimalPlaces
    {
      get => gearRatioDecimalPlaces;
      set
      {
        gearRatioDecimalPlaces = value;
        PerformUpdateGearRatioDecimalPlaces();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int RatioHeadingX
    {
      get => ratioHeadingX;
      set
      {
        if (value < 0)
          return;
        ratioHeadingX = value;
        PerformLayoutItems();
      }
    }

    [Localizable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public int NumericUpDownX
    {
      get => numericUpDownX;
      set
      {
        if (value < 0)
          return;
        numericUpDownX = value;
        PerformLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool HeadingsVisible
    {
      get => headingsVisible;
      set
      {
        headingsVisible = value;
        PerformAddRemoveAndLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public NumberingDirection NumberingDirection
    {
      get => numberingDirection;
      set
      {
        // Only the placement changes; the set of controls stays the same.
        numberingDirection = value;
        PerformLayoutItems();
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool IgnoreUpDownValueChangeEvents
    {
      get => ignoreUpDownValueChangeEvents;
      set => ignoreUpDownValueChangeEvents = value;
    }

    /// <summary>
    /// Entry point used by GearRatioCollection. Add, Remove and Reset change the item count, so
    /// they rebuild the controls. Every action, including Replace, then copies the values.
    /// </summary>
    internal void OnGearRatiosChanged(NotifyCollectionChangedAction action)
    {
      // The change came from an up-down's own edit, which already shows the value.
      if (raiseEvents)
        return;
      // Stops the Value assignments below from being written straight back into the collection.
      IgnoreUpDownValueChangeEvents = true;
      try
      {
        if (action == NotifyCollectionChangedAction.Add || action == NotifyCollectionChangedAction.Remove || action == NotifyCollectionChangedAction.Reset)
          PerformAddRemoveAndLayoutItems();
        PerformUpdateGearRatioValues();
      }
      finally
      {
        IgnoreUpDownValueChangeEvents = false;
      }
    }

    /// <summary>
    /// Removes and disposes items from the end until only startInclusive remain. For example, with
    /// 5 items and startInclusive 3, it disposes index 4 and then index 3. If the list already has
    /// startInclusive items or fewer, it does nothing.
    /// </summary>
    private static void DisposeControls<T>(int startInclusive, List<T> items) where T : Control
    {
      while (startInclusive < items.Count)
      {
        int index = items.Count - 1;
        T item = items[index];
        items.RemoveAt(index);
        item.Dispose();
      }
    }

    /// <summary>
    /// Values are clamped first, because NumericUpDown rejects a Value outside its Minimum and
    /// Maximum.
    /// </summary>
    private void PerformUpdateGearRatioValues()
    {
      for (int index = 0; index < GearRatios.Count; ++index)
      {
        if (index < gearNumericUpDowns.Count)
        {
          decimal gearRatio = GearRatios[index];
          gearNumericUpDowns[index].Value = EnforceGearLimits(gearRatio);
        }
      }
    }

    private void PerformAddRemoveAndLayoutItems()
    {
      PerformAddRemoveItems();
      PerformLayoutItems();
    }

    /// <summary>
    /// Surplus controls are trimmed before missing ones are added, so every list ends with exactly
    /// the needed count. There is one heading pair per column, or only one pair when
    /// ShowHeadingsOnlyOnFirstColumn is set, and none when headings are hidden. For example, with 3
    /// columns and the flag cleared, there are 3 of each heading label.
    /// </summary>
    private void PerformAddRemoveItems()
    {
      int count = GearRatios.Count;
      DisposeControls<Label>(count, gearHeadingLabels);
      DisposeControls<NumericUpDown>(count, gearNumericUpDowns);
      AddGearRatioLabels(count);
      AddOrRemoveNumericUpDowns(count);
      int length = ShowHeadingsOnlyOnFirstColumn ? 1 : ColumnCount;
      int startIndex = !HeadingsVisible ? 0 : length;
      DisposeControls<Label>(startIndex, gearHeadingLabels2);
      DisposeControls<Label>(startIndex, ratioHeadingLabels);
      AddGearHeadingLabels(startIndex);
      AddGearRatioHeadingLabels(startIndex);
    }

    private void PerformLayoutItems()
    {
      int count = GearRatios.Count;
      int rowCount = 0;
      int columnWidth = 0;
      bool hasItems = count > 0;
      if (hasItems)
      {
        // Ceiling division: 7 gears in 3 columns give 2 + 1 = 3 rows.
        rowCount = count / columnCount + (count % columnCount <= 0 ? 0 : 1);
        // With the defaults this is 114 + 311 + 85 = 510 pixels per column. It is widened when the
        // first ratio heading reaches further right than the editor.
        columnWidth = NumericUpDownX + NumericUpDownWidth + InterColumnGap;
        if (ratioHeadingLabels.Count > 0)
          columnWidth = Math.Max(columnWidth, RatioHeadingX + ratioHeadingLabels[0].Width + InterColumnGap);
      }
      int headingsHeight = 0;
      if (HeadingsVisible)
      {
        int headingLabelHeight = 0;
        for (int index = 0; index < gearHeadingLabels2.Count; ++index)
        {
          Label gearHeadingLabel = gearHeadingLabels2[index];
          headingLabelHeight = Math.Max(headingLabelHeight, gearHeadingLabel.Height);
          gearHeadingLabel.Location = new Point(columnWidth * index, 0);
          // With no gears, columnWidth stays 0 and the headings are hidden instead of removed.
          gearHeadingLabel.Visible = hasItems;
        }
        for (int index = 0; index < ratioHeadingLabels.Count; ++index)
        {
          Label label = ratioHeadingLabels[index];
          headingLabelHeight = Math.Max(headingLabelHeight, label.Height);
          label.Location = new Point(columnWidth * index + RatioHeadingX, 0);
          label.Visible = hasItems;
        }
        // Item rows start below the tallest heading plus GapBelowHeadings.
        headingsHeight = headingLabelHeight + GapBelowHeadings;
      }
      int itemHeight = 0;
      foreach (Label gearHeadingLabel in gearHeadingLabels)
        itemHeight = Math.Max(itemHeight, gearHeadingLabel.Height);
      foreach (NumericUpDown gearNumericUpDown in gearNumericUpDowns)
        itemHeight = Math.Max(itemHeight, gearNumericUpDown.Height);
      // Every row uses the height of the tallest label or editor, so rows line up across columns.
      int rowHeight = itemHeight + VerticalGapBetweenGears;
      for (int index = 0; index < gearHeadingLabels.Count; ++index)
      {
        Label gearHeadingLabel = gearHeadingLabels[index];
        GetPositionOfGearRatioItem(index, rowCount, out int row, out int column);
        int x = column * columnWidth;
        // A control shorter than the row is pushed down by a fifth of the height difference, not
        // centred.
        int y = headingsHeight + rowHeight * row + (itemHeight - gearHeadingLabel.Height) / 5;
        gearHeadingLabel.Location = new Point(x, y);
      }
      for (int index = 0; index < gearNumericUpDowns.Count; ++index)
      {
        NumericUpDown gearNumericUpDown = gearNumericUpDowns[index];
        GetPositionOfGearRatioItem(index, rowCount, out int row, out int column);
        int rowTop = rowHeight * row + headingsHeight;
        int columnLeft = column * columnWidth;
        int y = rowTop + (itemHeight - gearNumericUpDown.Height) / 5;
        gearNumericUpDown.Location = new Point(columnLeft + NumericUpDownX, y);
        gearNumericUpDown.Width = NumericUpDownWidth;
      }
      // The last column's trailing InterColumnGap is dropped from the panel width.
      int panelWidth = columnWidth * ColumnCount - InterColumnGap;
      // The last row adds no vertical gap. For example, 3 rows with itemHeight 20 and a gap of 13
      // give headingsHeight + 33 * 2 + 20.
      int panelHeight = headingsHeight + rowHeight * (rowCount - 1) + (rowCount > 0 ? itemHeight : 0);
      mainPanel.ClientSize = new Size(panelWidth, panelHeight);
    }

    /// <summary>
    /// Maps a zero-based item index to a grid cell. Horizontal fills each column top to bottom:
    /// with 3 rows, index 5 goes to row 2, column 1. Vertical, and any other value, fills each row
    /// left to right: with 3 columns, index 5 goes to row 1, column 2.
    /// </summary>
    private void GetPositionOfGearRatioItem(int i, int rows, out int row, out int column)
    {
      switch (NumberingDirection)
      {
        case NumberingDirection.Horizontal:
          row = i % rows;
          column = i / rows;
          break;
        case NumberingDirection.Vertical:
          row = i / ColumnCount;
          column = i % ColumnCount;
          break;
        default:
          row = i / ColumnCount;
          column = i % ColumnCount;
          break;
      }
    }

    /// <summary>
    /// Only adds controls; trimming is done beforehand by DisposeControls. Label text is the
    /// 1-based gear number, formatted with the current culture.
    /// </summary>
    private void AddGearRatioLabels(int numRequired)
    {
      while (numRequired > gearHeadingLabels.Count)
      {
        int count = gearHeadingLabels.Count + 1;
        gearHeadingLabels.Add(new Label()
        {
          Name = "Gear" + count.ToString(),
          Text = count.ToString(CultureInfo.CurrentCulture),
          AutoSize = true,
          Parent = mainPanel
        });
      }
    }

    /// <summary>
    /// Only adds controls, never removes them. Minimum and Maximum are set before Value, so the
    /// initial value of MinimumGearRatioValue lies inside the range when it is assigned.
    /// </summary>
    private void AddOrRemoveNumericUpDowns(int numRequired)
    {
      while (numRequired > gearNumericUpDowns.Count)
      {
        int num = gearNumericUpDowns.Count + 1;
        NumericUpDown numericUpDown = new NumericUpDown()
        {
          Tag = gearNumericUpDowns.Count,
          Name = "Upd" + num.ToString(),
          Minimum = MinimumGearRatioValue,
          Maximum = MaximumGearRatioValue,
          Increment = GearRatioIncrement,
          DecimalPlaces = GearRatioDecimalPlaces,
          ThousandsSeparator = false,
          Value = MinimumGearRatioValue,
          Parent = mainPanel
        };
        numericUpDown.ValueChanged += new EventHandler(GearUpDown_ValueChanged);
        numericUpDown.KeyPress += new KeyPressEventHandler(GearUpDown_KeyPress);
        gearNumericUpDowns.Add(numericUpDown);
      }
    }

    /// <summary>
    /// New labels take the current GearHeadingText; existing ones are updated by
    /// PerformUpdateHeadingText.
    /// </summary>
    private void AddGearHeadingLabels(int numRequired)
    {
      while (numRequired > gearHeadingLabels2.Count)
      {
        int count = gearHeadingLabels2.Count + 1;
        gearHeadingLabels2.Add(new Label()
        {
          Name = "GearHeadingText" + count.ToString(),
          Text = GearHeadingText,
          AutoSize = true,
          Parent = mainPanel
        });
      }
    }

    private void AddGearRatioHeadingLabels(int numRequired)
    {
      while (numRequired > ratioHeadingLabels.Count)
      {
        int count = ratioHeadingLabels.Count + 1;
        ratioHeadingLabels.Add(new Label()
        {
          Name = "RatioHeadingTextUpDown" + count.ToString(),
          Text = RatioHeadingText,
          AutoSize = true,
          Parent = mainPanel
        });
      }
    }

    private void PerformUpdateHeadingText()
    {
      foreach (Label gearHeadingLabel in gearHeadingLabels2)
        gearHeadingLabel.Text = GearHeadingText;
    }

    private void PerformUpdateRatioHeadingText()
    {
      foreach (Label ratioHeadingLabel in ratioHeadingLabels)
        ratioHeadingLabel.Text = RatioHeadingText;
    }

    /// <summary>
    /// When the range moves past an editor's current value, the control changes that value itself.
    /// The change raises ValueChanged like any edit, so unless IgnoreUpDownValueChangeEvents is
    /// set, it is written into GearRatios.
    /// </summary>
    private void PerformUpdateMinimumNumericUpDownValue()
    {
      foreach (NumericUpDown gearNumericUpDown in gearNumericUpDowns)
        gearNumericUpDown.Minimum = MinimumGearRatioValue;
    }

    private void PerformUpdateMaximumNumericUpDownValue()
    {
      foreach (NumericUpDown gearNumericUpDown in gearNumericUpDowns)
        gearNumericUpDown.Maximum = MaximumGearRatioValue;
    }

    private void PerformUpdateNumericUpDownIncrement()
    {
      foreach (NumericUpDown gearNumericUpDown in gearNumericUpDowns)
        gearNumericUpDown.Increment = GearRatioIncrement;
    }

    private void PerformUpdateGearRatioDecimalPlaces()
    {
      foreach (NumericUpDown gearNumericUpDown in gearNumericUpDowns)
        gearNumericUpDown.DecimalPlaces = GearRatioDecimalPlaces;
    }

    /// <summary>
    /// The text is passed through DecimalHelper and written back before the Tag check, so this
    /// happens for every up-down event that is not ignored. The write to the collection happens
    /// only for an int Tag that is still inside the collection.
    /// </summary>
    private void GearUpDown_ValueChanged(object sender, EventArgs e)
    {
      if (IgnoreUpDownValueChangeEvents)
        return;
      if (!(sender is NumericUpDown numericUpDown))
        return;
      object tag = numericUpDown.Tag;
      numericUpDown.Text = DecimalHelper.ReplaceGroupSeparatorWithDecimalSeparator(numericUpDown.Text);
      if (!(tag is int))
        return;
      int index = (int) tag;
      if (index >= GearRatios.Count)
        return;
      // Makes OnGearRatiosChanged return early for this write, so the collection does not push the
      // value back into the editor being used.
      raiseEvents = true;
      try
      {
        GearRatios[index] = numericUpDown.Value;
      }
      finally
      {
        raiseEvents = false;
      }
    }

    private void GearUpDown_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Runs for every key press; the event args are handed to DecimalHelper unchanged.
      DecimalHelper.ChangeGroupSeparatorToDecimalSeparator(e);
    }

    /// <summary>
    /// Clamps into the configured range. For example, with a minimum of 0 and a maximum of 27, 30
    /// becomes 27 and -1 becomes 0. Minimum is applied first, so if the minimum is above the
    /// maximum the result is the maximum.
    /// </summary>
    private decimal EnforceGearLimits(decimal originalValue)
    {
      originalValue = Math.Max(originalValue, MinimumGearRatioValue);
      originalValue = Math.Min(originalValue, MaximumGearRatioValue);
      return originalValue;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer setup. The panel's location is replaced in the constructor, and its size by each
    /// layout pass. AutoScroll lets the control scroll when the panel grows larger than the
    /// control.
    /// </summary>
    private void InitializeComponent()
    {
      mainPanel = new Panel();
      this.SuspendLayout();
      this.mainPanel.Location = new Point(31, 118);
      this.mainPanel.Name = "mainPanel";
      this.mainPanel.Size = new Size(186, 17);
      this.mainPanel.TabIndex = 0;
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.AutoScroll = true;
      this.Controls.Add(mainPanel);
      this.Name = nameof (GearRatioEditor);
      this.Size = new Size(44, 306);
      this.ResumeLayout(false);
    }
  }
}
