/*
 * A button that opens a drop-down listing Items as a single column of buttons. Clicking one sets
 * SelectedIndex to its row, which updates this button's Text and raises SelectedIndexChanged. Each
 * click that opens the list rebuilds it from Items and disposes the previous buttons. keepOpen is
 * set when the list opens and lets the next click on this button close the list instead of
 * reopening it. This button's FlatStyle is switched to Flat while the list is open and restored
 * when it closes.
 */
using Velbebex.Common;
using System.ComponentModel;

namespace MelnoZa.Common.Controls;

[ToolboxBitmap(typeof(Button))]
public class ButtonSelector : Button
{
	private readonly ToolStripDropDown ddBox;
	private readonly TableLayoutPanel panel;
	private readonly Color selBackColor;
	private readonly Color unselBackColor;

	private bool keepOpen;
	private FlatStyle flatStyle;
	private bool disposed;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public List<object> Items { get; set; } = new();

	/// <summary>
	/// -1 means no selection; any index outside 0..Items.Count-1 shows empty Text.
	/// </summary>
	private int selectedIndex = -1;

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public int SelectedIndex
	{
		get
		{
			return selectedIndex;
		}
		set
		{
			// Only a changed value refreshes Text and raises the event, so editing Items without
			// changing the index leaves Text stale.
			if (selectedIndex != value)
			{
				selectedIndex = value;
				OnSelectedIndexChanged(this, EventArgs.Empty);
			}
		}
	}

	public ButtonSelector()
	{
		// https://stackoverflow.com/questions/10887276/how-to-create-a-custom-dropdown-winform-control/19077752#19077752
		ddBox = new ToolStripDropDown
		{
			Padding = Padding.Empty,
			Margin = Padding.Empty,
			AutoSize = false
		};

		panel = new TableLayoutPanel()
		{
			Padding = Padding.Empty,
			Margin = Padding.Empty,
			Dock = DockStyle.Fill,
			AutoSize = true,
			AutoSizeMode = AutoSizeMode.GrowOnly
		};

		// Wraps the panel so it can sit in the drop-down as its only item.
		ToolStripControlHost host = new(panel)
		{
			Padding = Padding.Empty,
			Margin = Padding.Empty,
			AutoSize = false
		};

		ddBox.AutoClose = true;
		selBackColor = SystemColors.ButtonFace;
		unselBackColor = Color.Gray;

		ddBox.Items.Add(host);

		ddBox.Closed += OnDropdownClosed;

		ddBox.Opened += OnDropdownOpened;
	}

	protected void OnDropDownButtonClick(object sender, EventArgs e)
	{
		if (sender is Button button)
		{
			Tracer.WriteInfo($"{nameof(sender)} = `{sender}`, {nameof(e)} = `{e}`");

			// Workaround for the problem with setting AutoClose = false property
			// After you have clicked on dropdown item, dropdown will close because clicking is handled by OS.
			// https://stackoverflow.com/a/11475853
			// https://stackoverflow.com/a/4752511
			ddBox.Hide();

			// The row equals the item's index because CreateItems places Items[i] in row i.
			TableLayoutPanelCellPosition pos = panel.GetPositionFromControl(button);
			SelectedIndex = pos.Row;

			keepOpen = false;
		}
	}

	protected override void OnClick(EventArgs e)
	{
		base.OnClick(e);

		// keepOpen still true means the list was open when this click arrived and auto-close has
		// already hidden it. This click only resets the state, so clicking the button toggles the
		// list shut.
		if (keepOpen)
		{
			ddBox.Hide();
			keepOpen = false;
			return;
		}

		CreateItems();
		ddBox.Show(this, new Point(0, 0), ToolStripDropDownDirection.BelowRight);
	}

	/// <summary>
	/// The disposed flag keeps the drop-down and panel from being disposed twice.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (!disposed)
		{
			if (disposing)
			{
				ddBox.Dispose();
				panel.Dispose();
			}
			disposed = true;
		}
		base.Dispose(disposing);
	}

	protected void OnSelectedIndexChanged(object sender, EventArgs args)
	{
		if (SelectedIndex < 0 || SelectedIndex >= Items.Count)
		{
			Text = string.Empty;
		}
		else
		{
			Text = Items[SelectedIndex].ToString();
		}

		SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
	}

	public event EventHandler SelectedIndexChanged;

	private void CreateItems()
	{
		// The old buttons are copied out before Clear so they can be disposed after removal.
		Control[] oldItems = new Control[panel.Controls.Count];
		panel.Controls.CopyTo(oldItems, 0);
		panel.Controls.Clear();
		foreach (Control oldItem in oldItems)
		{
			oldItem.Dispose();
		}

		// https://stackoverflow.com/questions/1421504/dynamically-adding-columns-to-a-tablelayoutpanel
		panel.ColumnStyles.Clear();
		panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
		panel.ColumnCount = 1;
		panel.RowStyles.Clear();
		panel.RowCount = Items.Count;

		for (int i = 0; i < Items.Count; i++)
		{
			panel.RowStyles.Add(new RowStyle());
			Button btn = new()
			{
				Margin = Padding.Empty,
				Dock = DockStyle.Fill,
				Text = Items[i].ToString(),
				Size = Size
			};
			btn.Click += OnDropDownButtonClick;
			panel.Controls.Add(btn, 0, i);
		}

		ddBox.Width = Width;
		// Each row button copies this button's Size, so the list is one button-height per item.
		ddBox.Height = Height * Items.Count;

		// Example: with SelectedIndex 2 and 4 items, rows 0, 1 and 3 get Standard style with
		// ButtonFace, and row 2 gets Flat style with Gray. With -1, every row gets Standard style.
		if (panel.RowCount > SelectedIndex)
		{
			int i = 0;
			if (SelectedIndex > -1)
			{
				for (; i < SelectedIndex; i++)
				{
					if (panel.GetControlFromPosition(0, i) is Button btn)
					{
						btn.FlatStyle = FlatStyle.Standard;
						btn.BackColor = selBackColor;
					}
				}
				if (panel.GetControlFromPosition(0, i++) is Button bb)
				{
					bb.FlatStyle = FlatStyle.Flat;
					bb.BackColor = unselBackColor;
				}
			}

			while (i < panel.RowCount)
			{
				if (panel.GetControlFromPosition(0, i) is Button btn)
				{
					btn.FlatStyle = FlatStyle.Standard;
					btn.BackColor = selBackColor;
				}

				i++;
			} // while
		}

		if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
		{
			Text = Items[SelectedIndex].ToString();
		}
		else
		{
			Text = string.Empty;
		}
	}

	private void OnDropdownOpened(object d, EventArgs e)
	{
		keepOpen = true;

		// https://stackoverflow.com/a/11475870
		flatStyle = FlatStyle;
		FlatStyle = FlatStyle.Flat;
	}

	private void OnDropdownClosed(object d, ToolStripDropDownClosedEventArgs e)
	{
		FlatStyle = flatStyle;
		// If the list closed while the mouse was over this button, keepOpen stays true, so the
		// click that closed it does not reopen it.
		if (DisplayRectangle.Contains(PointToClient(Control.MousePosition)) == false)
		{
			keepOpen = false;
		}
	}
} // class ButtonSelector
