/*
 * Two one-way WPF converters turn a device recovery stage into what the recovery status display
 * shows. One converter picks a text resource key and the other picks a status icon state.
 */
using Velbebex.ViewModels.Dialogs;
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.GarraRio.Reactive.Enums;

namespace GarraRio.Wpf.Dialogs.Converters;

	internal sealed class RecoveryStageToStatusResourceIdConverter : IValueConverter

	{
		public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
		{
			// Stages that are still searching or recovering read as recovering, and detected or
			// successful stages read as recovered. Disconnected maps to the detecting key. Any
			// other stage, or any value that is not a stage, falls back to the failure key.
			return value is DeviceRecoveryStage stage ? stage switch
			{
				DeviceRecoveryStage.Detecting or
					DeviceRecoveryStage.FindingRecoveryInstance or
					DeviceRecoveryStage.WaitingForFirmwareLoad or
					DeviceRecoveryStage.Recovering => "DeviceDetection-Device-Recovering",
				DeviceRecoveryStage.Detected or
					DeviceRecoveryStage.Success => "DeviceDetection-Device-Recovered",
				DeviceRecoveryStage.Disconnected => "DeviceDetection-Device-Detecting",
				_ => "DeviceDetection-Device-RecoveryFailed",
			} : "DeviceDetection-Device-RecoveryFailed";
		}

		public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
		{
			throw new NotImplementedException();
		}
	}

	internal sealed class RecoveryStateToStatusIconConverter : IValueConverter

	{
		public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
		{
			// Only Disconnected shows a warning and every other stage is Normal; a value that is
			// not a stage gives null.
			return value is DeviceRecoveryStage stage ? stage switch
			{
				DeviceRecoveryStage.Disconnected => DeviceInstanceState.Warning,
				_ => DeviceInstanceState.Normal,
			} : null;
		}

		public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
		{
			throw new NotImplementedException();
		}
	}
