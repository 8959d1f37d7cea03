/*
 * Text setting backed by a string, with a TextBox editor created on demand by CreateControl. Value
 * and DefaultValue turn non-string input into text with ToString. Each Value assignment refreshes
 * the TextBox if one exists and then raises Changed. The option owns the TextBox and disposes it
 * in Dispose.
 */
using System;
using System.Windows.Forms;

namespace MelnoZa.Common.Options;

public class StringOption : Option, IDisposable {
    private string? value;
    private TextBox? textBox;
    private string defaultValue;
    private bool isDisposed;

    public StringOption(string name)
        : base(name) {
        defaultValue = string.Empty;
        value = defaultValue;
    }

    public StringOption(string name, string defaultValue)
        : base(name) {
        this.defaultValue = defaultValue;
        value = defaultValue;
    }

    public override object? DefaultValue {
        get => defaultValue;
        set {
            if (value is string s)
                defaultValue = s;
            else
                defaultValue = value?.ToString();
        }
    }

    public override object? Value {
        get => value;
        set {
            if (value is null)
                this.value = null;
            else if (value is string s)
                this.value = s;
            else
                this.value = value.ToString();

            if (textBox is not null)
                UpdateControl();

            // Changed is raised on every assignment, even when the new text equals the old text.
            OnChanged();
        }
    }

    public override Control CreateControl() {
        textBox = new TextBox();

        UpdateControl();

        return textBox;
    }

    /// <summary>
    /// Shows Value, falls back to DefaultValue when Value is null, and then to an empty string; it
    /// throws if CreateControl has not run yet.
    /// </summary>
    public override void UpdateControl() {
        if (textBox is null)
            throw new ArgumentNullException(nameof(textBox));

        if (value is not null)
            textBox.Text = value;
        else if (defaultValue is not null)
            textBox.Text = defaultValue;
        else
            textBox.Text = string.Empty;
    }

    #region IDisposable Methods
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
        if (!isDisposed) {
            isDisposed = true;
            if (disposing)
                textBox?.Dispose();
        }
    }
    #endregion

    /// <summary>
    /// Before CreateControl there is no TextBox, so the change is not applied, and CreateControl
    /// does not copy Enabled onto a new box.
    /// </summary>
    protected override void OnEnabledChanged() {
        var textBox = this.textBox;
        if (textBox is null)
            return;

        textBox.Enabled = Enabled;

        base.OnEnabledChanged();
    }
}
