/*
 * Holds the state behind the vibration diagram: a fixed set of vibration tables, the car picture,
 * background visibility and a detailed table view model. Each analyser result set is grouped and
 * turned into tables by VibrationAggregation, and those tables' rows are copied into the matching
 * stored tables. The same raw results also go to the detailed view. The car picture is only
 * updated from a vibration controller's Changed event, so SetVibrationController must be called
 * before the picture can change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NoiseVibrationHarshness.AnalyserUnit;
using CommunityToolkit.Mvvm.ComponentModel;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram.ViewModels;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Windows.ComponentModel;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels;

/// <summary>
/// Data for the diagram view
/// </summary>
public class DiagramViewModel : ObservableObject
{
	/// <summary>
	/// Starts with five tables, one per vibration type. Lookups by type take the first match, so a
	/// table added later with a type already present is never filled or returned.
	/// </summary>
	private readonly List<VibrationTable> vibrationTables;
	private VibrationController? vibrationController;
	private readonly VibrationTableViewModel detailedView = new();
	private Image? carImage;
	public Image? CarImage
	{
		get
		{
			return carImage;
		}
		set
		{
			// Change notifications fire only when the new image differs from the current one under
			// default equality.
			if (!EqualityComparer<Image>.Default.Equals(carImage, value))
			{
				OnPropertyChanging(nameof(CarImage));
				carImage = value;
				OnPropertyChanged(nameof(CarImage));
			}
		}
	}

	private bool backgroundVisible = true;

	/// <summary>Whether the diagram's background panel (the car and the vibration tables on it) shows.</summary>
	public bool BackgroundVisible
	{
		get => backgroundVisible;
		set => SetProperty(ref backgroundVisible, value);
	}

	public DiagramViewModel()
	{
		vibrationTables =
		[
			new VibrationTable(VibrationType.EngineSpeed),
			new VibrationTable(VibrationType.WheelVibration),
			new VibrationTable(VibrationType.FrontWheelVibration),
			new VibrationTable(VibrationType.PropshaftVibration),
			new VibrationTable(VibrationType.AlternatorPully)
		];
	}

	internal VibrationTableViewModel GetViewCoordinator()
	{
		return detailedView;
	}

	public IEnumerable<VibrationType> GetTableVibrationTypes()
	{
		return vibrationTables.Select(table => table.VibrationType);
	}

	public void AddTable(VibrationTable table)
	{
		vibrationTables.Add(table);
	}

	public VibrationTable GetVibrationTable(VibrationType vibrationType)
	{
		// First throws InvalidOperationException when no stored table has this type.
		return vibrationTables.First(table => table.VibrationType == vibrationType);
	}

	public void Update(VibrationAnalyserAllChannelResults resultsSet)
	{
		var vibrationTableSets = GetVibrationTableSets(resultsSet);

		// The detailed view receives the raw results, while the diagram tables receive the
		// aggregated ones.
		GetViewCoordinator().UpdateResults(resultsSet);
		UpdateTables(vibrationTableSets);
	}

	public void SetVibrationController(VibrationController vibrationController)
	{
		SetVibrationControllerOrUpdateCar(vibrationController);
	}

	public void ShowDetailedView(VibrationType vibrationType)
	{
		GetViewCoordinator().SelectVibrationType(vibrationType);
	}

	public void SetVibrationSettings(VibrationSettings vibrationSettings)
	{
		GetViewCoordinator().SetVibrationSettings(vibrationSettings);
	}

	private static IEnumerable<VibrationTable> GetVibrationTableSets(VibrationAnalyserAllChannelResults results)
	{
		var vibrationTriples = results.FftResultsAllChannels;
		var aggregatedVibrations = VibrationAggregation.BuildResultGroups(vibrationTriples);
		return VibrationAggregation.BuildTables(aggregatedVibrations);
	}

	private void SetVibrationControllerOrUpdateCar(VibrationController newController)
	{
		// Unsubscribing first stops a replaced controller from still driving the picture. Passing
		// the same controller again detaches and reattaches it, so the handler stays attached
		// once.
		if (vibrationController != null)
			vibrationController.Changed -= UpdateCar;       // Unregister from old object

		vibrationController = newController;                // Update local instance

		if (vibrationController != null)
			vibrationController.Changed += UpdateCar;       // Register to new object
	}

	private void UpdateCar(object? sender, EventArgs e)
	{
		// Senders that are not a VibrationController are ignored.
		if (sender is not VibrationController vibrationController) return;

		// The drive type picks the layout, and equal wheel circumference picks one of two
		// pictures; for example, rear-wheel drive with equal circumferences yields bitmap 27.
		var driveType = vibrationController.Powertrain.Transmission.DriveType;

		switch (driveType)
		{
			case TransmissionDriveType.FrontWheelDrive:
				CarImage = vibrationController.FrontAndRearWheelsHaveSameCircumference
					? Images.GetBitmap25()
					: Images.GetBitmap26();
				break;
			case TransmissionDriveType.RearWheelDrive:
				CarImage = vibrationController.FrontAndRearWheelsHaveSameCircumference
					? Images.GetBitmap27()
					: Images.GetBitmap28();
				break;
			case TransmissionDriveType.FourWheelDrive:
			case TransmissionDriveType.AllWheelDrive:
				CarImage = vibrationController.FrontAndRearWheelsHaveSameCircumference
					? Images.GetBitmap23()
					: Images.GetBitmap24();
				break;
			default:
				// Any other drive type throws out of the event handler and leaves the picture
				// unchanged.
				throw new ArgumentOutOfRangeException($"Can't handle transmission drive type: {driveType}");
		}
	}

	private void UpdateTables(IEnumerable<VibrationTable> tableSets)
	{
		// All rows are cleared first, so a type that is absent from this result set shows empty
		// rows instead of stale ones.
		foreach (var table in vibrationTables)
		{
			table.Rows.Clear();
		}

		foreach (var tableSet in tableSets)
		{
			// Rows are appended, so two result tables of one type both land here. A type with no
			// stored table makes First throw after the earlier tables were already filled.
			vibrationTables.First(table => table.VibrationType == tableSet.VibrationType).Rows
				.AddRange(tableSet.Rows);
		}
	}
}
