/*
 * Presents a SignalView's y-axes as a list while holding none itself: counts, reads and removals
 * go straight to the view's yAxis list. The Add overloads build a vertical Axis bound to the view
 * and wire its events into the view's layout and horizontal grid. Each then wraps the Axis in a
 * SignalViewAxis, appends it and asks the axis's parent to redo layout. Removals take the axis
 * control out of the view's simpleControls together with the list entry, keeping the two in step.
 * Adding, inserting or assigning a ready-made SignalViewAxis is refused.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SimpleControls;

namespace BrivaVik.Controls;

public sealed class YAxisCollection : IList<SignalViewAxis>
{
    /// <summary>
    /// Owning view, set once in the constructor; every operation reads or changes its state.
    /// </summary>
    private SignalView signalView;

    internal YAxisCollection(SignalView sView)
    {
        if (sView == null)
        {
            throw new ArgumentNullException("sView");
        }
        signalView = sView;
    }

    public void Add(LeftRightAlignment position, Color color)
    {
        Add(visible: true, position, color);
    }

    public void Add(bool visible, LeftRightAlignment position, Color color)
    {
        // Label alignment follows the side: Right gives MiddleRight, any other position keeps
        // MiddleLeft; the system default font is used.
        ContentAlignment textAlign = ContentAlignment.MiddleLeft;
        if (position == LeftRightAlignment.Right)
        {
            textAlign = ContentAlignment.MiddleRight;
        }
        Add(visible, position, SystemFonts.DefaultFont, color, textAlign);
    }

    public void Add(bool visible, LeftRightAlignment position, Font font, Color color, ContentAlignment textAlign)
    {
        Axis axis = new Axis(signalView);
        axis.Orientation = Axis.AxisOrientation.Vertical;
        axis.Visible = visible;
        axis.Font = font;
        axis.ForeColor = color;
        axis.TextAlign = textAlign;
        // Showing or hiding the axis triggers the view's layout handler, and value changes redraw
        // horizontal grid lines.
        axis.VisibleChange += signalView.OnLayoutInvalidated;
        axis.ValuesChanged += signalView.UpdateGridHorizontal;
        signalView.yAxis.Add(new SignalViewAxis(signalView, isCsAxis: false, axis, position, AxisMouseModes.Normal));
        // Runs only after the new axis is in yAxis, so the relayout includes it.
        axis.Parent.InvalidateLayout();
    }

    public void Add(bool visible, LeftRightAlignment position, Font font, Color color, ContentAlignment textAlign, bool autoPrefix)
    {
        Axis axis = new Axis(signalView);
        axis.Orientation = Axis.AxisOrientation.Vertical;
        axis.Visible = visible;
        axis.Font = font;
        axis.ForeColor = color;
        axis.TextAlign = textAlign;
        axis.VisibleChange += signalView.OnLayoutInvalidated;
        axis.ValuesChanged += signalView.UpdateGridHorizontal;
        // Same steps as the five-argument overload, with UsePrefix taken from autoPrefix.
        axis.UsePrefix = autoPrefix;
        signalView.yAxis.Add(new SignalViewAxis(signalView, isCsAxis: false, axis, position, AxisMouseModes.Normal));
        axis.Parent.InvalidateLayout();
    }

    public int IndexOf(SignalViewAxis item)
    {
        // An axis belonging to another view yields -1 without searching the list.
        if (item.View != signalView)
        {
            return -1;
        }
        return signalView.yAxis.IndexOf(item);
    }

    public void Insert(int index, SignalViewAxis item)
    {
        throw new NotSupportedException();
    }

    public void RemoveAt(int index)
    {
        // Channels drawn on this axis get AxisY set to null before the axis goes, so none keeps a
        // reference to it.
        SignalViewAxis signalViewAxis = signalView.yAxis[index];
        ISignalViewChannel[] array = signalViewAxis.Channels;
        for (int i = 0; i < array.Length; i++)
        {
            ((SignalViewChannel)array[i]).AxisY = null;
        }
        // The control leaves simpleControls before the axis leaves the list.
        signalView.simpleControls.Remove(signalViewAxis.AxisControl);
        signalView.yAxis.Remove(signalViewAxis);
    }

    public SignalViewAxis this[int index]
    {
        get
        {
            return signalView.yAxis[index];
        }
        set
        {
            throw new NotSupportedException();
        }
    }

    public void Add(SignalViewAxis item)
    {
        throw new NotSupportedException();
    }

    public void Clear()
    {
        // Removes every axis control from simpleControls, then empties the list in one step.
        foreach (SignalViewAxis item in signalView.yAxis)
        {
            signalView.simpleControls.Remove(item.AxisControl);
        }
        signalView.yAxis.Clear();
    }

    public bool Contains(SignalViewAxis item)
    {
        throw new NotSupportedException();
    }

    public void CopyTo(SignalViewAxis[] array, int arrayIndex)
    {
        throw new NotSupportedException();
    }

    public int Count
    {
        get
        {
            return signalView.yAxis.Count;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }

    public bool Remove(SignalViewAxis item)
    {
        throw new NotSupportedException();
    }

    public global::System.Collections.Generic.IEnumerator<SignalViewAxis> GetEnumerator()
    {
        // Hands out the view's own list enumerator.
        return signalView.yAxis.GetEnumerator();
    }

    global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
    {
        throw new Exception(StringResources.GetString(1721));
    }
}
