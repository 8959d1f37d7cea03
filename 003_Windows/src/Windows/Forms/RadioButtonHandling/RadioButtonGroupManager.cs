/*
 * Makes a set of WinForms radio buttons act as one group with at most one checked, each button
 * optionally tied to a value of T. AutoCheck is turned off on every added button, so both clicks
 * and programmatic calls go through drpHandleRadioButtonCheckedChangeEvent. That method checks the
 * new button and raises the cancellable CheckedRadioButtonChanging event, then either raises
 * CheckedRadioButtonChanged or restores the previous button. While changing handlers run, the
 * property getters report the old button, and the property setters throw
 * RadioButtonGroupManagerException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QuavoRix.EventTypes;
using Velbebex.Windows.ComponentModel.DataAnnotations;

namespace Velbebex.Windows.Forms.RadioButtonHandling;

/// <summary>
/// Thrown by the CurrentlyCheckedRadioButton and CurrentValue setters when they are called from a
/// CheckedRadioButtonChanging handler.
/// </summary>
[Serializable]
public class RadioButtonGroupManagerException : Exception
{
    public RadioButtonGroupManagerException()
    {
    }

    public RadioButtonGroupManagerException(string message) : base(message)
    {
    }

    public RadioButtonGroupManagerException(string message, Exception inner) : base(message, inner)
    {
    }
}

/// <summary>
/// Because T is a struct, T? is Nullable&lt;T&gt;, and null stands for "no checked button" or
/// "button has no associated value".
/// </summary>
public class RadioButtonGroupManager<T>
    where T : struct
{
    public event EventHandler<ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<T?>>>?
        CheckedRadioButtonChanging;

    public event EventHandler<ExtendedValueChangedEventArgs<RadioButtonAndValue<T?>>>? CheckedRadioButtonChanged;

    private readonly List<RadioButton> _radioButtons = new();
    /// <summary>
    /// Only buttons added with a value appear here, so it can hold fewer entries than
    /// _radioButtons.
    /// </summary>
    private readonly Dictionary<RadioButton, T> _radioButtonToValue = new();
    /// <summary>
    /// True from the moment a change starts until it is committed or rolled back; the getter then
    /// reports _currentlyChangingRadioButton instead of scanning Checked flags.
    /// </summary>
    private bool _isCurrentValueChanging;
    private RadioButton? _currentlyChangingRadioButton;
    /// <summary>
    /// Set only while CheckedRadioButtonChanging handlers run;
    /// drpValidateRunningTheInitializationFormula throws while it is true.
    /// </summary>
    private bool _isSuppressingRadioButtonChangeEvents;

    public RadioButton? CurrentlyCheckedRadioButton
    {
        // During a change the new button is already Checked, so scanning would return it;
        // returning the saved button keeps changing handlers seeing the old selection.
        get => !_isCurrentValueChanging
            ? _radioButtons.FirstOrDefault(x => x.Checked)
            : _currentlyChangingRadioButton;
        set
        {
            drpValidateRunningTheInitializationFormula();
            // Any value not in the group, including null, clears the selection;
            // UncheckAllRadioButtons raises no events.
            if (value != null && _radioButtons.Contains(value))
                drpHandleRadioButtonCheckedChangeEvent(value, ValueChangeSource.ProgrammaticChange);
            else
                UncheckAllRadioButtons();
        }
    }

    public T? CurrentValue
    {
        get => GetAssociatedValue(CurrentlyCheckedRadioButton);
        set
        {
            drpValidateRunningTheInitializationFormula();
            // Example: A maps to 1 and B maps to 2; setting 2 checks B, while setting 3 or null
            // unchecks every button.
            if (value.HasValue)
            {
                var equalityComparer = EqualityComparer<T>.Default;
                foreach (var kv in _radioButtonToValue)
                    if (equalityComparer.Equals(value.Value, kv.Value))
                    {
                        CurrentlyCheckedRadioButton = kv.Key;
                        return;
                    }
            }

            UncheckAllRadioButtons();
        }
    }

    public void AddRadioButton(RadioButton radioButton, T associatedValue)
    {
        AddRadioButton(radioButton);
        // The indexer overwrites any value already stored for this button.
        _radioButtonToValue[radioButton] = associatedValue;
    }

    public void AddRadioButton(RadioButton radioButton)
    {
        ArgumentNullException.ThrowIfNull(radioButton);
        _radioButtons.Add(radioButton);
        radioButton.Click += drpHandleRadioButtonClickEvent;
        // With AutoCheck off, WinForms no longer toggles Checked on click, so the Click handler
        // decides what happens.
        radioButton.AutoCheck = false;
        // The first button added becomes checked; every later one starts unchecked.
        radioButton.Checked = _radioButtons.Count == 1;
    }

    public void RemoveRadioButton(RadioButton radioButton)
    {
        ArgumentNullException.ThrowIfNull(radioButton);
        radioButton.Click -= drpHandleRadioButtonClickEvent;
        _radioButtonToValue.Remove(radioButton);
        _radioButtons.Remove(radioButton);
    }

    public T? GetAssociatedValue(RadioButton? radioButton)
    {
        if (radioButton == null || !_radioButtonToValue.TryGetValue(radioButton, out var value))
            return null;

        return value;
    }

    public bool SetToChecked(RadioButton radioButton)
    {
        ArgumentNullException.ThrowIfNull(radioButton);
        // Skips the setter validation, so this call works from inside a changing handler. Returns
        // true only when the button was newly checked and the change was not cancelled.
        return drpHandleRadioButtonCheckedChangeEvent(radioButton, ValueChangeSource.ProgrammaticChange);
    }

    public void UncheckAllRadioButtons()
    {
        foreach (var radioButton in _radioButtons) radioButton.Checked = false;
    }

    private void drpHandleRadioButtonClickEvent(object? sender, EventArgs e)
    {
        if (sender is RadioButton radioButton)
            drpHandleRadioButtonCheckedChangeEvent(radioButton, ValueChangeSource.UserInteraction);
    }

    /// <summary>
    /// Returns false if the button is not in the group or is already checked. With an empty group
    /// it throws even before that check.
    /// </summary>
    private bool drpHandleRadioButtonCheckedChangeEvent(RadioButton radioButton, ValueChangeSource valueChangeSource)
    {
        ArgumentNullException.ThrowIfNull(radioButton);

        if (_radioButtons.Count == 0)
            throw new InvalidOperationException(
                $"This method cannot finish running before a radio button has been added to the group.\nThis is what the {nameof(AddRadioButton)} method does.");

        var isNewlySelected = false;
        if (!_radioButtons.Contains(radioButton))
            return isNewlySelected;

        if (!radioButton.Checked)
        {
            isNewlySelected = false;
            var previouslyCheckedRadioButton = CurrentlyCheckedRadioButton;
            // The old button is captured before any Checked flag is touched, so the rollback can
            // restore it.
            _isCurrentValueChanging = true;
            _currentlyChangingRadioButton = previouslyCheckedRadioButton;
            try
            {
                // The new button is checked before the changing event, so handlers see the
                // proposed state on the controls themselves.
                drpUncheckAllRadioButtonsButOne(radioButton);
                radioButton.Checked = true;
                if (CheckedRadioButtonChanging != null)
                {
                    var oldValue = GetAssociatedValue(previouslyCheckedRadioButton);
                    var newValue = GetAssociatedValue(radioButton);
                    var target = new RadioButtonAndValue<T?>(previouslyCheckedRadioButton, oldValue);
                    var replacement = new RadioButtonAndValue<T?>(radioButton, newValue);
                    var e = new ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<T?>>(target, replacement,
                        valueChangeSource);
                    try
                    {
                        _isSuppressingRadioButtonChangeEvents = true;
                        CheckedRadioButtonChanging(this, e);
                    }
                    finally
                    {
                        _isSuppressingRadioButtonChangeEvents = false;
                    }

                    // If a handler throws, this line is skipped and isNewlySelected stays false,
                    // so the finally block rolls back before the exception propagates.
                    isNewlySelected = !e.ChangeCancelled;
                }
                else
                {
                    isNewlySelected = true;
                }
            }
            finally
            {
                if (isNewlySelected)
                {
                    // The flags are cleared before CheckedRadioButtonChanged is raised, so its
                    // handlers see the new button through the getters and may call the setters.
                    _isCurrentValueChanging = false;
                    _currentlyChangingRadioButton = null;
                    if (CheckedRadioButtonChanged != null)
                    {
                        var oldAssociation = GetAssociatedValue(previouslyCheckedRadioButton);
                        var value = GetAssociatedValue(radioButton);
                        var target = new RadioButtonAndValue<T?>(previouslyCheckedRadioButton, oldAssociation);
                        var replacement = new RadioButtonAndValue<T?>(radioButton, value);
                        var e = new ExtendedValueChangedEventArgs<RadioButtonAndValue<T?>>(target, replacement,
                            valueChangeSource);
                        CheckedRadioButtonChanged(this, e);
                    }
                }
                else
                {
                    // On cancel, the previously checked button is restored; if there was none,
                    // every button is unchecked again.
                    if (previouslyCheckedRadioButton != null)
                    {
                        drpUncheckAllRadioButtonsButOne(previouslyCheckedRadioButton);
                        previouslyCheckedRadioButton.Checked = true;
                    }
                    else
                    {
                        UncheckAllRadioButtons();
                    }

                    _isCurrentValueChanging = false;
                    _currentlyChangingRadioButton = null;
                }
            }
        }

        return isNewlySelected;
    }

    private void drpValidateRunningTheInitializationFormula()
    {
        // The setters rely on this guard, because changing the selection while a change is still
        // pending would clash with the rollback in the finally block.
        if (_isSuppressingRadioButtonChangeEvents)
            throw new RadioButtonGroupManagerException(
                "During a Checked property setter event you can not call any method of this instance that changes which radiobutton is checked, it throws an exception if it is called and being said exception is not suppressed RendererGradientButtonColorTable the designer, but you can call the SetToChecked method");
    }

    /// <summary>
    /// Direct Checked writes raise no events from this class, because the Click handler is the only
    /// hook it uses.
    /// </summary>
    private void drpUncheckAllRadioButtonsButOne(RadioButton radioButton)
    {
        foreach (var otherRadioButton in _radioButtons)
            if (otherRadioButton != radioButton)
                otherRadioButton.Checked = false;
    }
}
