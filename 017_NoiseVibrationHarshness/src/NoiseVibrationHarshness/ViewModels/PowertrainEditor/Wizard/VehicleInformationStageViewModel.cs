/*
 * Keeps the vehicle-information stage of a powertrain wizard in step with a powertrain database
 * through five chained lists: make, model, model code, engine code and transmission code. Choosing
 * a value at one level refills the next list from the database and selects its first entry, so one
 * make change cascades down to the transmission code. Once all five selections are non-empty, the
 * first matching database entry is copied into the edited powertrain. Events from the powertrain's
 * model and engine push their values back into the selections, and changes to the database rebuild
 * the make list.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using QuavoRix;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using Velbebex.Collections.Generic;

namespace NoiseVibrationHarshness.ViewModels.PowertrainEditor.Wizard;

public partial class VehicleInformationStageViewModel : ObservableObject {
	private readonly ObservableCollection<string> makes = new();
	private readonly ObservableCollection<string> models = new();
	private readonly ObservableCollection<string> modelCodes = new();
	private readonly ObservableCollection<string> engineCodes = new();
	private readonly ObservableCollection<string> transmissionCodes = new();
	private readonly IPowertrain powertrain;
	private readonly PowertrainCollection powertrainDatabase;
	private VibrationSettings vibrationSettings;
	private readonly ReadOnlyObservableCollection<string> readOnlyMakes;
	private readonly ReadOnlyObservableCollection<string> readOnlyModels;
	private readonly ReadOnlyObservableCollection<string> readOnlyModelCodes;
	private readonly ReadOnlyObservableCollection<string> readOnlyEngineCodes;
	private readonly ReadOnlyObservableCollection<string> readOnlyTransmissionCodes;
	[ObservableProperty] private string selectedTransmissionCode;
	[ObservableProperty] private string selectedEngineCode;
	[ObservableProperty] private string selectedModelCode;
	[ObservableProperty] private string selectedModel;
	[ObservableProperty] private string selectedMake;
	[ObservableProperty] private int cylinderCount;
	private readonly PowertrainEqualityComparer powertrainComparer = new();
	[ObservableProperty] private int year = ConstantProvider.ith(248);
	/// <summary>
	/// Enabled only while no database entry has the candidate's make, model name, model code,
	/// engine code and transmission code. The entry is added, the database is saved, and then the
	/// candidate's data is copied into the edited powertrain.
	/// </summary>
	[RelayCommand(CanExecute = "PowertrainDoesNotExist")]
	private void NewPowertrain(IPowertrain newPowertrain)
	{
		powertrainDatabase.AddDistinct(newPowertrain);
		powertrainDatabase.SaveXml();
		powertrain.CopyFrom(newPowertrain);
	}

	/// <summary>
	/// After an Add, the make of the newly inserted entry is selected. For any other change, the
	/// make of the first entry is selected, or null if the database is empty.
	/// </summary>
	private void OnPowertrainDatabaseChanged(object? sender, NotifyCollectionChangedEventArgs e)
	{
		OnPropertyChanged(nameof(PowertrainDatabase));
		makes.Clear();
		makes.AddRange(powertrainDatabase.GetMakes());
		SelectedMake = e.Action == NotifyCollectionChangedAction.Add
			? powertrainDatabase[e.NewStartingIndex].Model.Make
			: powertrainDatabase.FirstOrDefault()?.Model.Make;
	}

	private void OnModelChanged(object? sender, EventArgs e)
	{
		SelectedMake = powertrain.Model.Make;
		SelectedModel = powertrain.Model.Name;
		SelectedModelCode = powertrain.Model.Code;
		// The year never drops below the value from ConstantProvider.ith(248). A stored year that
		// is lower is shown as that floor, and OnYearChanged then writes the floor back to the
		// model.
		Year = powertrain.Model.Year > ConstantProvider.ith(248) ? powertrain.Model.Year : ConstantProvider.ith(248);
	}

	private void OnEngineChanged(object? sender, EventArgs e)
	{
		CylinderCount = powertrain.Engine.CylinderCount;
		OnPropertyChanged(nameof(EngineConfiguration));
	}

	private void OnTransmissionChanged(object? sender, EventArgs e)
	{
		OnPropertyChanged(nameof(TransmissionDriveType));
	}

	/// <summary>
	/// Does nothing until all five selections are non-empty. The copy is skipped when the first
	/// match already equals the powertrain under powertrainComparer, so unchanged data is not
	/// copied again.
	/// </summary>
	private void SelectMatchingPowertrain()
	{
		if (string.IsNullOrEmpty(SelectedMake) || string.IsNullOrEmpty(SelectedModel) || string.IsNullOrEmpty(SelectedModelCode) || string.IsNullOrEmpty(SelectedEngineCode) || string.IsNullOrEmpty(SelectedTransmissionCode))
			return;
		var match = powertrainDatabase.FirstOrDefault(MatchesSelection);
		if (match == null || powertrainComparer.Equals(powertrain, match))
			return;
		powertrain.CopyFrom(match);
	}

	/// <summary>
	/// Transmission code is the last level of the cascade, so it only tries to match.
	/// </summary>
	partial void OnSelectedTransmissionCodeChanged(string value) => SelectMatchingPowertrain();

	partial void OnSelectedEngineCodeChanged(string value)
	{
		transmissionCodes.Clear();
		if (SelectedEngineCode != null && SelectedModelCode != null)
		{
			transmissionCodes.AddRange(powertrainDatabase.GetTransmissionCodes(SelectedEngineCode, SelectedModelCode));
		}
		// The generated setter skips the change callback when the new value equals the old one.
		// The explicit SelectMatchingPowertrain call therefore still runs a match even when the
		// first transmission code did not change.
		SelectedTransmissionCode = TransmissionCodes.FirstOrDefault();
		SelectMatchingPowertrain();
	}

	partial void OnSelectedModelCodeChanged(string value)
	{
		engineCodes.Clear();
		if (SelectedModelCode != null && SelectedModel != null)
		{
			engineCodes.AddRange(powertrainDatabase.GetEngineCodes(SelectedModelCode, SelectedModel));
		}
		SelectedEngineCode = EngineCodes.FirstOrDefault();
		SelectMatchingPowertrain();
	}

	partial void OnSelectedModelChanged(string value)
	{
		var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
		// The last selection is stored only when the options already define this key; otherwise
		// nothing is stored.
		if (options.Contains("LastSelectedModel"))
			options.Option("LastSelectedModel").Value = SelectedModel;
		modelCodes.Clear();
		if (SelectedMake != null && SelectedModel != null)
		{
			modelCodes.AddRange(powertrainDatabase.GetModelCodes(SelectedMake, SelectedModel));
		}
		SelectedModelCode = ModelCodes.FirstOrDefault();
		SelectMatchingPowertrain();
	}

	partial void OnSelectedMakeChanged(string value)
	{
		var options = Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>();
		if (options.Contains("LastSelectedMake"))
			options.Option("LastSelectedMake").Value = SelectedMake;
		models.Clear();
		if (SelectedMake != null)
		{
			models.AddRange(powertrainDatabase.GetModels(SelectedMake));
		}
		// Setting SelectedModel triggers OnSelectedModelChanged, which refills model codes, then
		// engine codes, then transmission codes. Each level calls SelectMatchingPowertrain again,
		// so one make change can try a match several times.
		SelectedModel = Models.FirstOrDefault();
		SelectMatchingPowertrain();
	}

	partial void OnCylinderCountChanged(int value)
	{
		powertrain.Engine.CylinderCount = value;
	}

	partial void OnYearChanged(int value)
	{
		powertrain.Model.Year = value;
	}

	internal VehicleInformationStageViewModel(PowertrainCollection database, IPowertrain currentPowertrain, VibrationSettings settings)
	{
		powertrainDatabase = database;
		powertrain = currentPowertrain;
		// The read-only wrappers must exist before OnModelChanged runs. Setting SelectedMake there
		// starts the cascade, and the cascade reads Models, ModelCodes and the other wrapped
		// lists.
		VibrationSettings = settings;
		readOnlyMakes = new ReadOnlyObservableCollection<string>(makes);
		readOnlyModels = new ReadOnlyObservableCollection<string>(models);
		readOnlyModelCodes = new ReadOnlyObservableCollection<string>(modelCodes);
		readOnlyEngineCodes = new ReadOnlyObservableCollection<string>(engineCodes);
		readOnlyTransmissionCodes = new ReadOnlyObservableCollection<string>(transmissionCodes);
		OnModelChanged(this, EventArgs.Empty);
		OnEngineChanged(this, EventArgs.Empty);
		powertrain.Model.ModelChanged += OnModelChanged;
		powertrain.Engine.EngineChangedLegacy += OnEngineChanged;
		PowertrainDatabase.CollectionChanged += OnPowertrainDatabaseChanged;
		// Makes is empty during the OnModelChanged call above, so the make chosen here replaces
		// the powertrain's own make whenever the two differ.
		makes.AddRange(PowertrainDatabase.GetMakes());
		// With no makes in the database, the selection is the empty string rather than null.
		SelectedMake = Makes.FirstOrDefault() ?? string.Empty;
	}

	public PowertrainCollection PowertrainDatabase => powertrainDatabase;

	public VibrationSettings VibrationSettings
	{
		get => vibrationSettings;
		set => vibrationSettings = value;
	}

	public ReadOnlyObservableCollection<string> Makes => readOnlyMakes;
	public ReadOnlyObservableCollection<string> Models => readOnlyModels;
	public ReadOnlyObservableCollection<string> ModelCodes => readOnlyModelCodes;
	public ReadOnlyObservableCollection<string> EngineCodes => readOnlyEngineCodes;
	public ReadOnlyObservableCollection<string> TransmissionCodes => readOnlyTransmissionCodes;
	public string EngineConfiguration => EnumTools.GetLocalizedString(powertrain.Engine.Configuration, NoiseVibrationHarshness.Properties.Resources.ResourceManager, CultureInfo.CurrentCulture);
	public string TransmissionDriveType => EnumTools.GetLocalizedString(powertrain.Transmission.DriveType, NoiseVibrationHarshness.Properties.Resources.ResourceManager, CultureInfo.CurrentCulture);

	private bool PowertrainDoesNotExist(IPowertrain candidate)
	{
		// Find returns null when no entry has all five keys, and that null enables NewPowertrain.
		return PowertrainDatabase.Find(candidate.Model.Make, candidate.Model.Name, candidate.Model.Code, candidate.Engine.Code, candidate.Transmission.Code) == null;
	}

	/// <summary>
	/// Predicate for SelectMatchingPowertrain. It compares make, model code, engine code and
	/// transmission code exactly, using ordinal string equality.
	/// </summary>
	private bool MatchesSelection(IPowertrain candidate)
	{
		return candidate.Model.Make == SelectedMake
			&& candidate.Model.Code == SelectedModelCode
			&& candidate.Engine.Code == SelectedEngineCode
			&& candidate.Transmission.Code == SelectedTransmissionCode;
	}
}
