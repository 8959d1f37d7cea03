using BrivaVik.Ranges;

// The ranges the history view sets on the three-dimensional spectrum graph.
internal sealed partial class SpectrumGraph
{
    /// <summary>Draws the graph again with the current ranges.</summary>
    private void Redraw()
    {
        lock (_lock)
        {
            Render();
        }

        Invalidate();
    }

    /// <summary>Sets the acceleration range of the graph, unzoomed.</summary>
    public void SetXViewRange(RangeD range)
    {
        lock (_lock)
        {
            _accelRange = range.Clone();
            _accelZoom = 1;
            _curveCache.Clear();
        }

        Redraw();
    }

    /// <summary>Sets the sound (velocity) range of the graph, unzoomed.</summary>
    public void SetYViewRange(RangeD range)
    {
        lock (_lock)
        {
            _velocRange = range.Clone();
            _velocZoom = 1;
            _curveCache.Clear();
        }

        Redraw();
    }

    /// <summary>Sets the frequency range the graph shows when not zoomed.</summary>
    public void SetDefaultXRange(RangeD range)
    {
        using (_rangeLock.EnterScope())
        {
            _defaultFrequencyRange = range.Clone();
        }

        lock (_lock)
        {
            _curveCache.Clear();
        }

        Redraw();
    }
}
