/*
 * Fills an About dialog with a plain-text summary of the application and, when a device is
 * connected, of that device. The text is rebuilt each time the DataContext changes to an
 * AboutBoxViewModel. BuildInfoText joins the lines that EnumerateInfoLines produces lazily, so the
 * view model must be stored first. Building the text also sets the check-for-updates control's
 * label again.
 */
using Velbebex.Common.Types.Platform;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.Dialogs;

using System;
using System.Collections.Generic;
using System.Globalization;
using Velbebex.MVVM.Resources;
using System.Reflection;
using System.Text;
using System.Windows;
using Velbebex.ViewModels.Dialogs;

/// <summary>
/// Interaction logic for AboutBoxView.xaml
/// </summary>
internal sealed partial class AboutBoxView
{
    /// <summary>
    /// Resolved once for the type from the shared container and used for every label in the dialog.
    /// </summary>
    private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();
    /// <summary>
    /// Set only by OnDataContextChanged, and EnumerateInfoLines dereferences it, so it must be
    /// non-null before BuildInfoText runs.
    /// </summary>
    private AboutBoxViewModel? viewModel;

    public AboutBoxView()
    {
        this.InitializeComponent();
        this.DataContextChanged += this.OnDataContextChanged;
        // Sets the button label at construction, before any view model has arrived.
        this.UpdateSoftwareVersion();
        
    }
    private void UpdateSoftwareVersion()
    {
        // Update software version to localized string:
        var softwareVersion = Localizer.GetString("version");
        this.CheckForUpdates.Content = softwareVersion;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A null DataContext or one of another type returns early, keeping the previous view model
        // and text.
        if (e.NewValue is not AboutBoxViewModel vm)
            return;
        this.viewModel = vm;
        this.TextBlock.Text = this.BuildInfoText();
    }

    public string BuildInfoText()
    {
        StringBuilder info = new StringBuilder();

        foreach (var line in this.EnumerateInfoLines())
        {
            info.AppendLine(line);
        }

        // Trim removes the newline that AppendLine adds after the last line, and also a blank
        // final line when the firmware line is empty.
        return info.ToString().Trim();
    }

    private IEnumerable<string> EnumerateInfoLines()
    {
        var productName = Localizer.GetString("productName");
        this.UpdateSoftwareVersion();
        yield return string.Format(
            CultureInfo.CurrentCulture.NumberFormat,
            "{0} {1}",
            productName,
            Localizer.GetString("aboutTitle"));

        var assembly = Assembly.GetExecutingAssembly();

        // The localized softwareVersion string serves as the format, and its {0} receives the
        // assembly version and the process architecture, joined by a space.
        yield return string.Format(
            Localizer.GetString("softwareVersion"),
            $"{assembly.GetName().Version} {HostOS.ProcessArchitecture}");

        yield return (Attribute.GetCustomAttribute(
            assembly,
            typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute)?.Copyright;

        // Blank separator between the application section and the device section.
        yield return "";

        if (!this.viewModel!.Connected)
        {
            yield return Localizer.GetString("noDevice");
        }
        else
        {
            yield return $"{Localizer.GetString("model")}: {this.viewModel.DeviceModel }";
            yield return $"{Localizer.GetString("serialNumber")}: {this.viewModel.SerialNumber}";
            yield return $"{Localizer.GetString("driverVersion")}: {this.viewModel.DriverVersion}";

            // The port, dates, hardware and firmware lines appear only when the view model reports
            // extended info.
            if (this.viewModel.HasExtendedInfo)
            {
                if (this.viewModel.IsUSBPort)
                {
                    // The 0.0 format shows one decimal place, so a USB version of 2 prints as 2.0.
                    yield return $"{Localizer.GetString("usbVersion")}: {this.viewModel.USBVersion:0.0}";
                }
                else
                {
                    yield return $"{Localizer.GetString("port")}: {this.viewModel.Port}";
                }

                yield return $"{Localizer.GetString("calibrationDate")}: {this.viewModel.CalibrationDate}";
                if (this.viewModel.AdjustmentDate.HasValue)
                    yield return $"{Localizer.GetString("adjustmentDate")}: {this.viewModel.AdjustmentDate.Value.ToLongDateString()}";
                yield return $"{Localizer.GetString("hardwareVersion")}: {this.viewModel.HardwareVersion}";

                // Merges the firmware, FPGA and front-panel versions into one line: the first one
                // appended gets the firmwareVersion label and later ones follow after a comma, so
                // with firmware empty and FPGA values A and B the line reads "label: A, B".
                var hexinfo = new StringBuilder();

                if (this.viewModel.FirmwareVersion != string.Empty)
                {
                    hexinfo.Append($"{Localizer.GetString("firmwareVersion")}: {this.viewModel.FirmwareVersion}");
                }
                if (!String.IsNullOrEmpty(this.viewModel.FpgaVersion))
                {
                    hexinfo.Append(hexinfo.Length > 0
                        ? $", {this.viewModel.FpgaVersion}"
                        : $"{Localizer.GetString("firmwareVersion")}: {this.viewModel.FpgaVersion}");
                }
                if (!String.IsNullOrEmpty(this.viewModel.FpgaVersion2))
                {
                    hexinfo.Append(hexinfo.Length > 0
                        ? $", {this.viewModel.FpgaVersion2}"
                        : $"{Localizer.GetString("firmwareVersion")}: {this.viewModel.FpgaVersion2}");
                }
                if (!String.IsNullOrEmpty(this.viewModel.FrontPanelFirmwareVersion))
                {
                    hexinfo.Append(hexinfo.Length > 0
                        ? $", {this.viewModel.FrontPanelFirmwareVersion}"
                        : $"{Localizer.GetString("firmwareVersion")}: {this.viewModel.FrontPanelFirmwareVersion}");
                }
                // Yielded even when empty, which gives a blank last line that Trim in
                // BuildInfoText removes.
                yield return hexinfo.ToString();
            }
        }
    }
}
