/*
 * Lists vehicle makes from the shared VehicleLibrary, completes typed text to the first matching
 * make, and keeps an optional linked model combo box pointed at the selected make. Return, or
 * losing focus with unmatched text, runs SelectMake, which resolves the name and offers to add an
 * unknown make. Selection changes raise SelectedMakeChanged.
 */
using System.ComponentModel;
using System.Globalization;
using System.Text;
using MelnoZa.Common.Properties;
using static Velbebex.Common.VehicleLibrary;

namespace MelnoZa.Common;

public class VehicleMakeComboBox : ComboBox
{
  private VehicleModelComboBox _modelComboBox;
  /// <summary>
  /// Set while SelectMake runs, so OnLostFocus skips its own resolution while a selection is still
  /// in progress.
  /// </summary>
  private bool _selectionMade;
  /// <summary>
  /// Cleared by Back or Delete so removing characters does not immediately re-complete the text;
  /// any other key sets it again.
  /// </summary>
  private bool _trySearch;

  public VehicleMakeComboBox()
  {
    _trySearch = true;
    Sorted = true;
    Items.AddRange(VehicleMakes.ToArray());
    if (Items.Count >= 1)
      SelectedIndex = 0;
    SelectionStart = 0;
    SelectionLength = Text.Length;
  }

  public event EventHandler SelectedMakeChanged;

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public VehicleModelComboBox ModelComboBox
  {
    set
    {
      // Syncs the new model box to the current make straight away, because otherwise it only
      // learns the make on the next selection change.
      _modelComboBox = value;
      if (_modelComboBox != null)
        _modelComboBox.Make = SelectedMake;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public Make SelectedMake
  {
    get => SelectedItem as Make;
    set => SelectedItem = value;
  }

  public void RefreshMakes()
  {
    Items.Clear();
    Items.AddRange(VehicleMakes.ToArray());
    if (Items.Count >= 1)
      SelectedIndex = 0;
  }

  public void RefreshMakes(Make make)
  {
    Items.Clear();
    Items.AddRange(VehicleMakes.ToArray());
    if (Items.Count >= 1)
      SelectedItem = make;
  }

  protected override void OnLostFocus(EventArgs e)
  {
    string makeName = Text.Trim();
    // With no item selected, non-empty typed text is resolved as a make name; otherwise the text
    // is reset to the selected make's name, discarding partial edits.
    if (!_selectionMade)
    {
      if (SelectedItem == null)
      {
        if (!string.IsNullOrEmpty(makeName))
          SelectMake(makeName);
      }
      else
        Text = SelectedItem.ToString();
    }

    base.OnLostFocus(e);
  }

  protected override void OnSelectedIndexChanged(EventArgs e)
  {
    base.OnSelectedIndexChanged(e);
    OnMakeChanged(this, EventArgs.Empty);
    if (_modelComboBox != null)
      _modelComboBox.Make = SelectedItem as Make;
  }

  protected override void OnKeyDown(KeyEventArgs e)
  {
    _trySearch = true;
    if (e.KeyCode == Keys.Return)
    {
      SelectMake(Text);
      e.Handled = true;
      _modelComboBox?.Focus();
    }
    else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
    {
      _trySearch = false;
    }

    base.OnKeyDown(e);
  }

  protected override void OnTextUpdate(EventArgs e)
  {
    string search = Text.TrimStart();
    if (_trySearch)
    {
      if (search != string.Empty)
      {
        Make[] source = VehicleMakes.StartsWith(search);
        if (source.Length != 0)
        {
          // Example: typing "Al" with a make named "Alpha" sets Text to "Alpha" and selects "pha"
          // from index 2 for 3 characters, so further typing overwrites the suggestion.
          Text = source[0].Name;
          Select(search.Length, source[0].Name.Length - search.Length);
        }
        else
        {
          if (_modelComboBox != null)
          {
            _modelComboBox.Items.Clear();
            _modelComboBox.Text = string.Empty;
          }
        }
      }
    }
    else
    {
      // After a deletion, the model box is cleared if the remaining text still names an existing
      // make.
      Make make = Makes[search];
      if (_modelComboBox != null && make != null)
      {
        _modelComboBox.Items.Clear();
        _modelComboBox.Text = string.Empty;
      }
    }

    base.OnTextUpdate(e);
  }

  private void SelectMake(string makeName)
  {
    _selectionMade = true;
    makeName = makeName.Trim();
    if (makeName != string.Empty)
    {
      Make make = Makes[makeName];
      if (make == null)
      {
        // An unknown name prompts the user. Yes adds it to the library and reloads the list with
        // it selected; No clears the selection and text.
        if (MessageBox.Show(string.Format(CultureInfo.CurrentCulture, _msgCheckAndCreateMake, makeName), Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
        {
          Makes.Add(makeName);
          make = Makes[makeName];
          RefreshMakes(make);
        }
        else
        {
          SelectedItem = null;
          Text = string.Empty;
        }
      }
      else
        SelectedItem = make;
    }
    else
    {
      SelectedItem = null;
      Text = string.Empty;
      if (_modelComboBox != null)
      {
        _modelComboBox.Items.Clear();
        _modelComboBox.Text = string.Empty;
      }
    }

    _selectionMade = false;
    OnMakeChanged(this, EventArgs.Empty);
  }

  private void OnMakeChanged(object sender, EventArgs e)
  {
    EventHandler makeChangedEvent = SelectedMakeChanged;
    if (makeChangedEvent == null)
      return;
    makeChangedEvent(sender, e);
  }

  private static readonly string _msgCheckAndCreateMake = (Resources.VehicleMakeComboBox_CheckAndCreateMake);
}
