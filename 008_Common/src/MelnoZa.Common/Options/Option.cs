/*
 * Abstract base for a named setting that builds its own Windows Forms editor and a right-aligned
 * label, and raises Changed when a subclass calls OnChanged. Subclasses react to enable toggles by
 * overriding OnEnabledChanged.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Velbebex.Common;
using BrivaVik;

namespace MelnoZa.Common.Options;

public abstract class Option : IChangeable {
    protected const string ControlText = "control";
    private bool enabled;
    public abstract object DefaultValue { get; set; }
    public event EventHandler? Changed;
    public virtual object? Value { get; set; }
    public string Name { get; protected set; }
    public bool Enabled {
        get => enabled;
        set {
            // Assigning the current value does nothing, so OnEnabledChanged runs only on a real
            // transition.
            if (enabled == value)
                return;

            enabled = value;
            OnEnabledChanged();
        }
    }

    public abstract Control CreateControl();

    public Label CreateLabel() => new() {
        AutoSize = true,
        Dock = DockStyle.Right,
        TextAlign = ContentAlignment.MiddleRight,
        Text = Name
    };

    /// <summary>
    /// This method should take the latest value from the Option and update the Control, as needed.
    /// </summary>
    public abstract void UpdateControl();

    /// <summary>
    /// Options start enabled, and the field is set directly so OnEnabledChanged is not called
    /// during construction.
    /// </summary>
    protected Option(string name) {
        Name = name;
        enabled = true;
    }

    /// <summary>
    /// The call is compiled away unless TRACE is defined, so in other builds its arguments are not
    /// even evaluated.
    /// </summary>
    [Conditional("TRACE")]
    protected void TraceValueChangedByUI(object? oldValue, object? newValue) =>
        Tracer.WriteInfo($"User changed UI value for option {Name}: {oldValue} ---> {newValue}");

    protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    protected virtual void OnEnabledChanged() { }
}
