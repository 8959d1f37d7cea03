/*
 * Shows the power issues held by a PowerIssuesViewModel and keeps the dialog centred on its owner
 * whenever its rendered size changes. Clicking the acknowledge button and dismissing the dialog
 * both end in the same path: the view-model's Acknowledge command runs and then the window closes.
 * Two value converters turn a ProbePowerState into display text and into a message-type image
 * resource, treating only UnderPowered as a problem.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Common.Translations;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;
using GarraRio.Wpf.Controls;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Dialogs;

internal sealed partial class PowerIssuesView : DismissableDialogWindow
{
    private readonly PowerIssuesViewModel viewModel;

    public PowerIssuesView(PowerIssuesViewModel viewModel)
    {
        InitializeComponent();

        DataContext = viewModel;
        this.viewModel = viewModel;
    }

    private void AcknowledgeButton_OnClick(object sender, RoutedEventArgs e)
    {
        Dismiss(true);
    }

    /// <summary>
    /// Only an acknowledged dismissal runs the Acknowledge command and closes the window; passing
    /// false does nothing.
    /// </summary>
    private void Dismiss(bool acknowledged)
    {
        if(acknowledged)
        {
            viewModel.Acknowledge.Execute(null);
            Close();
        }
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        // With no owner there is nothing to centre against, so the dialog keeps its current
        // position.
        if(Owner == null)
        {
            return;
        }

        // Reposition to the center of the owner
        Top = Owner.Top + (Owner.ActualHeight - sizeInfo.NewSize.Height) / 2.0;
        // For example, an owner at Left 100 with ActualWidth 800 and a new dialog width of 400
        // gives Left = 100 + (800 - 400) / 2 = 300.
        Left = Owner.Left + (Owner.ActualWidth - sizeInfo.NewSize.Width) / 2.0;
    }

    protected override void OnDismiss()
    {
        // Assume that the caller will no longer need the messages and acknowledge them
        Dismiss(true);
    }
}

internal sealed class PowerEnumToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Every state other than UnderPowered shows the power-delivered text.
        return (ProbePowerState)value! != ProbePowerState.UnderPowered
            ? Translate.PartnerModules_PowerDelivered_Text
            : Translate.PartnerModules_PowerInsufficient_Text;
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

internal sealed class PowerIssueToImageResourceStringConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if(value is ProbePowerState state)
        {
            // UnderPowered maps to the warning image and any other state maps to the information
            // image.
            return ModalMessageLocalisations.ToImageResourceString((state == ProbePowerState.UnderPowered) ? MessageType.Warning : MessageType.Information);
        }

        // Unhandled value type
        return string.Empty;
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
