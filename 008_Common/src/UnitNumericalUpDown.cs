namespace MelnoZa.Common.Controls;

using System;
using System.ComponentModel;
using System.Windows.Forms;
using BrivaVik.Units;
using Velbebex.Automotive.DSP;


public class UnitNumericalUpDown : NumericUpDown
{
  /// <summary>
  /// Default unit until the designer or caller sets DisplayUnit.
  /// </summary>
  SIDerivedUnit entry = new UnitRate();
  #region public properties
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public SIDerivedUnit DisplayUnit { get => entry; set => entry = value; }
  #endregion

  #region protected methods
  protected override void UpdateEditText()
  {
    // This writes into the DisplayUnit instance itself, so anything else holding it sees the new
    // value.
    this.DisplayUnit.Value = Convert.ToDouble(Value);
    this.Text = DisplayUnit.ToString();
  }
  /// <summary>
  /// Make sure that the value in here is synchronized with the text in the text box,
  /// parsed with the base of the display unit, as long as it lies between Minimum and Maximum
  /// </summary>
  /// <param name="e"></param>
  protected override void OnLostFocus(EventArgs e)
  {
    // code analysis... convert value to decmial to match minimum and maximum types
    var ok = true;
    decimal decV = new();
    try
    {
      // Text is parsed through the base unit; any parse or conversion failure leaves Value
      // unchanged.
      var v = DisplayUnit.Base.Parse(this.Text).Value;
      decV = Convert.ToDecimal(v);
    }
    catch (Exception)
    {
      ok = false;
    }

    if (ok)
    {
      // Out-of-range input is dropped, not clamped, so Value keeps its previous setting.
      if (decV >= this.Minimum && decV <= this.Maximum)
      {
        this.Value = decV;
      }
    }
    base.OnLostFocus(e);
  }
  #endregion
}
