/*
 * Keeps a powertrain's rear tire matching its front tire while linking is on. Turning linking on
 * saves the current rear tire and copies the front one, and turning it off restores the saved
 * tire. Front editor changes are copied only while the stage is visible.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;

public partial class TireStageViewModel : ObservableObject
{
  public TireStageViewModel(IPowertrain powertrain, TireEditorViewModel frontTireViewModel, TireEditorViewModel rearTireViewModel)
  {
    this.powertrain = powertrain;
    this.FrontTireEditorViewModel = frontTireViewModel;
    this.RearTireEditorViewModel = rearTireViewModel;
    RearTireEditorViewModel.IsRearTire = true;

    // Tires that already match start linked; this setter runs the change handler, which saves the
    // equal rear tire.
    if (this.powertrain.FrontTire.Equals(this.powertrain.RearTire))
      UpdateRearTireWithFrontTire = true;

    FrontTireEditorViewModel.PropertyChanged += CopyFrontTireInfo;
  }

  private void CopyFrontTireInfo(object? sender, EventArgs e)
  {
    // Any property change on the front editor triggers this copy.
    if (IsStageVisible && UpdateRearTireWithFrontTire)
      this.powertrain.RearTire = FrontTireEditorViewModel.Tire;
  }

  private readonly IPowertrain powertrain;

  private Tire? FormerRearTire;

  [ObservableProperty]
  public partial bool UpdateRearTireWithFrontTire { get; set; }
  public bool IsStageVisible { get; set; }

  public TireEditorViewModel FrontTireEditorViewModel { get; }
  public TireEditorViewModel RearTireEditorViewModel { get; }

  partial void OnUpdateRearTireWithFrontTireChanged(bool value)
  {
    if (value)
    {
      this.FormerRearTire = this.powertrain.RearTire;
      this.powertrain.RearTire = this.powertrain.FrontTire;
    }
    else if (this.FormerRearTire is not null)
    {
      this.powertrain.RearTire = this.FormerRearTire;
    }
  }
}
