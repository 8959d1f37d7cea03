/*
 * Holds one balancing step as a description plus optional and required delegates to prepare, run,
 * check and clear it, with Enabled and Active flags that raise PropertyChanged when they change.
 * When the invoker given to the constructor is not null, each notification is handed to it as an
 * action instead of being raised directly. Subscribing and unsubscribing update the handler field
 * with compare-and-swap loops rather than a lock. Equality and hashing look only at Description
 * under current-culture rules.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PropshaftBalancing.Analyser.Common;

public class BalancingStep : INotifyPropertyChanged
{
    /// <summary>
    /// When not null, OnPropertyChanged passes it a closure that raises the event, so the invoker
    /// decides where and when handlers run.
    /// </summary>
    private Action<Action> synchronousInvoker;
    private PropertyChangedEventHandler propertyChanged;

    private string text;

    // for UI the step needs to be in position
    private Action prepareStep;

    // for UI the step needs to start
    private Action startStep;

    // for Diag some measurements need to be taken
    private Func<bool> takeMeasurements;

    // for UI and Diag results need to be cleared
    private Action clearResults;

    // UI is active when in use
    private bool enabled;
    private bool active;
    private bool finished;

    public BalancingStep(Action<Action> synchronousInvoker)
    {
        this.synchronousInvoker = synchronousInvoker;
    }

    public event PropertyChangedEventHandler PropertyChanged
    {
        add
        {
            PropertyChangedEventHandler? current = propertyChanged;
            PropertyChangedEventHandler? previous;
            // CompareExchange writes only if the field still holds the handler read earlier; if
            // another thread changed it meanwhile, the loop retries with the newer value so no
            // concurrent subscription is lost.
            do
            {
                previous = current;
                var combined = (PropertyChangedEventHandler?)Delegate.Combine(previous, value);
                current = Interlocked.CompareExchange(ref propertyChanged, combined, previous);
            }
            while (current != previous);
        }
        remove
        {
            PropertyChangedEventHandler? current = propertyChanged;
            PropertyChangedEventHandler? previous;
            do
            {
                previous = current;
                // Delegate.Remove drops the last matching entry and returns the list unchanged
                // when the handler is absent, so removing an unknown handler still ends the loop.
                var reduced = (PropertyChangedEventHandler?)Delegate.Remove(previous, value);
                current = Interlocked.CompareExchange(ref propertyChanged, reduced, previous);
            }
            while (current != previous);
        }
    }

    public required string Description
    {
        get => text;
        set => text = value;  
    }

    public Action? InitialiseStep
    {
        get => prepareStep;
        set => prepareStep = value;
    }

    public required Action RunStep
    {
        get => startStep;
        set => startStep = value;
    }

    public required Func<bool> FinishedStep
    {
        get => takeMeasurements;
        set => takeMeasurements = value;
    }

    public Action? ClearResult
    {
        get => clearResults;
        set => clearResults = value;
    }

    public bool Enabled
    {
        get => enabled;
        set
        {
            // Returning early on an unchanged value means handlers only hear about real changes.
            if (value.Equals(enabled))
            {
                return;
            }

            enabled = value;
            OnPropertyChanged();
        }
    }
    public bool Active
    {
        get => active;
        set
        {
            if (value.Equals(active))
            {
                return;
            }

            active = value;
            OnPropertyChanged();
        }
    }
    public bool Finished
    {
        get => finished;
        // Unlike Enabled and Active, setting this raises no PropertyChanged.
        set => finished = value;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // An exact type test, so an instance of a derived class never equals a BalancingStep.
        if (obj.GetType() != typeof(BalancingStep))
        {
            return false;
        }

        return Equals((BalancingStep)obj);
    }

    public override int GetHashCode()
    {
        // Hashes with the same current-culture rules Equals uses, so equal descriptions give equal
        // hashes; a null Description gives 0.
        return Description == null ? 0 : Description.GetHashCode(StringComparison.CurrentCulture);
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        // The local copy keeps a handler removed after the null check from being called as null.
        var event0 = propertyChanged;
        if (event0 is not null)
        {
            if (synchronousInvoker is not null)
            {
                // propertyName comes from CallerMemberName, so a change to Enabled sends
                // "Enabled".
                synchronousInvoker(() => event0(this, new PropertyChangedEventArgs(propertyName)));
            }
            else
            {
                event0(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    private bool Equals(BalancingStep other)
    {
        return string.Equals(Description, other.Description, StringComparison.CurrentCulture);
    }
}
