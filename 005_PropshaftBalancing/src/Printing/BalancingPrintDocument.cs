/*
 * Prints a shaft-balancing report as a single page by building a tree of labels and dividing
 * layouts from a BalancingPrintResult, painting it onto the page graphics, and returning the area
 * it filled. The constructor stores the result and requests medium printer resolution. The page
 * override then picks one of four layouts: failed, no balancing required, balanced with a known
 * final angle, or balanced with an undefined final angle. It finishes with a pass/fail line and a
 * status message.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Windows;
using TorleLia.SimpleControls;
using PropshaftBalancing.Properties;
using SimpleControls;

namespace PropshaftBalancing.Printing;

public class BalancingPrintDocument : HellCatPrintDocument
{
    /// <summary>
    /// Loaded once for the type from the metric variant of the resource; the string.Format call
    /// below fills it with two values, the formatted imbalance and the unscaled low threshold.
    /// </summary>
    private static readonly string CalInformationFormat = (
        AppResources.GetString($"imbalanceCalInformation_{FormatType.Metric}", true, false));

    private readonly BalancingPrintResult printResult;

    public BalancingPrintDocument(BalancingPrintResult printResult)
    {
        this.printResult = printResult;

        DefaultPageSettings.PrinterResolution.Kind = PrinterResolutionKind.Medium;
    }

    protected override Rectangle OnPrintPageContent(PrintPageContentEventArgs args, out bool hasMorePages)
    {
        ArgumentNullException.ThrowIfNull(args, nameof(args));

        // Everything fits on one page, so no further page is ever requested.
        hasMorePages = false;

        using Font font = new("Segoe UI", ActiveText.ItemFontSize, FontStyle.Bold);

        // The bold font is disposed when this method returns, so every label using it must be
        // painted before then, which root.Paint below does.
        SimpleLabel titleLabel = new(Environment.NewLine + Resources.ReportTitle, font) { AutoSize = true };
        SimpleControl overviewLayout = new DividingLayout(Orientation.Horizontal, ActiveControl.DefaultMargin,
            new SimpleLabel(AppResources.GetString("iAngleInfo", true, false)),
            new SimpleLabel(FormatAngle(printResult.OriginalImbalanceVector.Phase))) { AutoSize = true };

        SimpleControl startInformationLayout = new DividingLayout(Orientation.Horizontal, ActiveControl.DefaultMargin,
            new SimpleLabel(Resources.ImbalanceLabel),
            new SimpleLabel(printResult.WeightPlacement.FormatImbalance(
                printResult.OriginalImbalanceVector.Magnitude))) { AutoSize = true };

        SimpleLabel drillingTitleLabel = new(Environment.NewLine + Resources.WeightPlacementTitle, font)
        {
            AutoSize = true
        };

        SimpleLabelEx placementResultLabel = new(printResult.WeightPlacementDescription)
        {
            WordWrap = true,
            AutoSize = true
        };

        DividingLayout mainContainer;

        // In every branch the number in the layout spec's name equals the count of children
        // passed, so adding or removing a row means changing the spec too.
        if (!printResult.Passed)
        {
            // A failed result shows only the title, the starting angle and the starting imbalance,
            // with no placement or final section.
            mainContainer = new DividingLayout(Orientation.Vertical, Resources.LayoutSpec3,
                titleLabel, overviewLayout, startInformationLayout);
        }
        else if (printResult.NoBalanceRequired)
        {
            mainContainer = new DividingLayout(Orientation.Vertical, Resources.LayoutSpec5,
                titleLabel, overviewLayout, startInformationLayout, drillingTitleLabel, placementResultLabel);
        }
        else
        {
            SimpleLabel finalTitleLabel = new(Environment.NewLine + Resources.FinalResultTitle, font)
            {
                AutoSize = true
            };

            SimpleControl finalImbalanceLayout = new DividingLayout(Orientation.Horizontal,
                ActiveControl.DefaultMargin,
                new SimpleLabel(Resources.ImbalanceLabel),
                new SimpleLabel(printResult.WeightPlacement.FormatImbalance(
                    printResult.FinalImbalanceVector.Magnitude))) { AutoSize = true };

            // A NaN final phase drops the final angle row, so the report never prints a NaN angle.
            if (double.IsNaN(printResult.FinalImbalanceVector.Phase))
            {
                mainContainer = new DividingLayout(Orientation.Vertical, Resources.LayoutSpec7,
                    titleLabel, overviewLayout, startInformationLayout, drillingTitleLabel, placementResultLabel,
                    finalTitleLabel, finalImbalanceLayout);
            }
            else
            {
                SimpleControl endInformationLayout = new DividingLayout(Orientation.Horizontal,
                    ActiveControl.DefaultMargin,
                    new SimpleLabel(AppResources.GetString("iAngleInfo", true, false)),
                    new SimpleLabel(FormatAngle(printResult.FinalImbalanceVector.Phase)))
                {
                    AutoSize = true
                };

                mainContainer = new DividingLayout(Orientation.Vertical, Resources.LayoutSpec8, titleLabel,
                    overviewLayout, startInformationLayout, drillingTitleLabel, placementResultLabel,
                    finalTitleLabel, endInformationLayout, finalImbalanceLayout);
            }
        }

        mainContainer.AutoSizeWidth = true;
        mainContainer.AutoSizeHeight = true;

        SimpleLabel resultLabel = new(
            $"{Environment.NewLine}{(printResult.Passed ? Resources.PassedText : Resources.FailedText)}", font);

        // Whether the imbalance is too high is judged from the original magnitude. Otherwise the
        // message reports the original magnitude when no balancing was required and the final
        // magnitude when it was, alongside the low threshold.
        SimpleLabelEx statusLabel = new(printResult.WeightPlacement.IsFinalImbalanceTooHigh(
            printResult.OriginalImbalanceVector.Magnitude)
            ? Resources.ImbalanceTooHighText
            : string.Format(CultureInfo.CurrentCulture, CalInformationFormat,
                printResult.WeightPlacement.FormatImbalance(printResult.NoBalanceRequired
                    ? printResult.OriginalImbalanceVector.Magnitude
                    : printResult.FinalImbalanceVector.Magnitude),
                printResult.WeightPlacement.FormatImbalanceNoScale(printResult.InbalanceLowThresh))) { WordWrap = true };

        static string FormatAngle(double angle)
        {
            // The radian value is converted to degrees and gets a degree sign, with no rounding
            // here, so precision follows the default double formatting.
            return $"{ProcessingFunctions.RadianToDegree(angle)}°";
        }

        RootControl root = new(args.Graphics, args.ContentBounds);

        // The outer layout takes its width from the page content bounds, while its height grows to
        // fit the main block, the result line and the status message.
        DividingLayout layoutControl = new(root, Orientation.Vertical, Resources.LayoutSpec3, mainContainer,
            resultLabel, statusLabel)
        {
            Size = root.Size, AutoSizeHeight = true
        };

        // The height is set explicitly to the preferred height so the size is final before
        // painting and before it is reported back.
        layoutControl.Size = new Size(layoutControl.Size.Width, layoutControl.PreferredHeight);

        root.Paint();

        // The rectangle starts at the root's location and has the laid-out size, marking the part
        // of the content area the report actually used.
        Rectangle result = new(root.Location, layoutControl.Size);

        return result;
    }
}
