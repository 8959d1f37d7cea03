/*
 * Sizes the notes panel to its text by measuring text height with FormattedText and asking the
 * view model for a new size ratio. On load and on DPI change, GetDRPIValues measures a short
 * sample and a ten-repeat sample to get the minimum and maximum heights. CalculateEdges, whose
 * signature fits a TextChanged handler, clamps the measured wrapped text between those bounds and
 * adds padding and margin. It then sends the ratio of desired to actual height to
 * RatioChangeRequest.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.ViewModels.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace GarraRio.Wpf.Notes;

internal sealed partial class NotesView
    : UserControl
{
    private double _topEdge; // px
    private double _bottomEdge; // px
    private double _verticalMargin; // px

    /// <summary>
    /// Vertical device scale, passed to FormattedText as pixels-per-dip and used for the
    /// one-device-pixel threshold.
    /// </summary>
    private double _drpi;

    /// <summary>
    /// Stays false until GetDRPIValues has set both bounds, so CalculateEdges does nothing before
    /// that.
    /// </summary>
    private bool _allowResize;

    public NotesView()
    {
        InitializeComponent();
        // With no presentation source yet, _drpi falls back to 1; OnLoaded measures it again.
        UpdateDrpi();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        UpdateDrpi();
        GetDRPIValues();
        CalculateEdges(null, null);

        if (!IsVisible)
        {
            return;
        }

        // Focus and caret-at-end are applied only when the view is visible.
        NotesText.Focus();
        NotesText.CaretIndex = NotesText.Text.Length;
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);
        GetDRPIValues();
        CalculateEdges(null, null);
    }

    private void GetDRPIValues()
    {
        var text = string.Join("", Enumerable.Repeat("|Fy|", 1));

        const string cuspyPhrase = "???";

        _topEdge = MeasureTextHeight(string.Concat(text, cuspyPhrase));

        text = string.Concat(string.Join("", Enumerable.Repeat("|Fy|", 10)), "\n");

        // Upper bound, measured without a width limit so the sample does not wrap.
        _bottomEdge = MeasureTextHeight(text);
        _verticalMargin = _topEdge * 0.5;
        _allowResize = true;
    }

    private void CalculateEdges(object sender, TextChangedEventArgs e)
    {
        if (!_allowResize)
        {
            return;
        }

        // Wrapped height of the current text, measured 20 px narrower than the box.
        var textWidth = MeasureTextHeight(string.Concat(NotesText.Text, " "), NotesText.ActualWidth - 20);
        // Clamped, plus half the lower bound; e.g. bounds 16 and 32 with a measured 50 give 32 + 8
        // = 40.
        textWidth = Math.Max(Math.Min(_bottomEdge, textWidth), _topEdge) + _verticalMargin;

        var padding = NotesText.Padding.Bottom + NotesText.Padding.Top;
        var margin = NotesText.Margin.Top + NotesText.Margin.Bottom;
        var desiredHeight = padding + margin + textWidth;

        // Skips when not laid out or when the change is under one device pixel, e.g. 0.667 at
        // scale 1.5.
        if (ActualHeight <= 0 || Math.Abs(desiredHeight - ActualHeight) < 1.0 / _drpi)
        {
            return;
        }

        // E.g. desired 60 over actual 120 gives 0.5.
        var ratio = desiredHeight / ActualHeight;

        if (!(DataContext is NotesViewModel context))
        {
            return;
        }

        ((UtilityViewportViewModelBase)context).RatioChangeRequest.Execute(ratio);
    }

    private double MeasureTextHeight(string textToMeasure, double maxWidth = -1)
    {
        var typeface = new Typeface(NotesText.FontFamily, NotesText.FontStyle, NotesText.FontWeight, NotesText.FontStretch);

        //FormattedText is used to measure the whole height of the given text
        var ft = new FormattedText(textToMeasure, System.Globalization.CultureInfo.CurrentUICulture,
            FlowDirection.LeftToRight, typeface, NotesText.FontSize, Brushes.Black, _drpi)
        {
            Trimming = TextTrimming.None,
        };

        // The default of -1 leaves the width unlimited, so the text wraps only at explicit
        // newlines.
        if (maxWidth > 0)
        {
            ft.MaxTextWidth = maxWidth;
        }

        //return the height of the measured text
        return ft.Height;
    }

    private void UpdateDrpi()
    {
        var source = PresentationSource.FromVisual(this);
        // M22 is the vertical scale factor from DIPs to device pixels.
        _drpi = source?.CompositionTarget?.TransformToDevice.M22 ?? 1f;
    }
}
