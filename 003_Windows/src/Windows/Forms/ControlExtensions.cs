/*
 * Extension methods for running work on a WinForms control's UI thread, walking up its parent
 * chain, turning on double buffering and collecting nested child controls. Child lookups fill one
 * shared list by recursing through the whole tree. Binding filters then read each control's
 * BindingSource property by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
#nullable enable
using WinControl = System.Windows.Forms.Control;

namespace Velbebex.Windows.Forms;

public static class ControlExtensions {
    public static ExecuteOnUiThreadResult ExecuteOnUiThread(this Control control, Action action) {
        ArgumentNullException.ThrowIfNull(control);
        ArgumentNullException.ThrowIfNull(action);
        // Marshals only when a handle exists and another thread is calling. In that case the
        // action is queued with BeginInvoke and this method returns before it runs.
        if(control.IsHandleCreated) {
            // If we've got an invoker:
            if(control.InvokeRequired) {
                // Use the invoker:
                control.BeginInvoke(action);
                // Indicate how the call was dealt with:
                return ExecuteOnUiThreadResult.AsynchronousInvokeRequested;
            }
        }
        // If invoking is required but no invoker is available:
        if(control.InvokeRequired) {
            // The action is not run here, so the caller must retry or drop the work.
            return ExecuteOnUiThreadResult.BypassedTriedAgainNow;
        }
        // If no invoker but we've at least got a UI thread:
        action.Invoke();
        // Reached when no marshalling is needed, so the action runs inline on the calling thread.
        return ExecuteOnUiThreadResult.SynchronousInvokePerformed;
    }
    /// <summary>Invokes the action on the control's UI thread, unless the control has no handle yet or is disposed.</summary>
    public static async Task SafeInvokeAsync(this WinControl? control, Action action, CancellationToken cancellationToken = default) {
        ArgumentNullException.ThrowIfNull(control);
        ArgumentNullException.ThrowIfNull(action);
        // A control without a handle or that's disposed can't be invoked on, so we don't execute methods that'll just throw anyway:
        if(control.IsHandleCreated is false || control.IsDisposed) {
            return;
        }

        // Wraps the BeginInvoke/EndInvoke pair in a task. WaitAsync only stops the wait when the
        // token is cancelled; the action stays queued and may still run.
        var task = Task.Factory.FromAsync(control.BeginInvoke(action), control.EndInvoke).WaitAsync(cancellationToken); // net48 has no Control.InvokeAsync
        await task;
    }

    public static Control? GetFirstParentWhere(this Control control, Predicate<Control> predicate) {
        ArgumentNullException.ThrowIfNull(control);
        ArgumentNullException.ThrowIfNull(predicate);
        Control? parent = control;
        // Starts from the parent, so the control itself is never tested. The loop ends with null
        // at the top of the chain.
        do {
            parent = parent.Parent;
            if(parent is null) {
                return null;
            }
        } while(predicate(parent) is false);

        return parent;
    }

    public static T? GetFirstParentOfType<T>(this Control control) where T : class {
        ArgumentNullException.ThrowIfNull(control);
        // The predicate already matched T, so the cast only changes the static type.
        return control.GetFirstParentWhere(a => a is T) as T;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Form? GetParentForm(this Control control) {
        ArgumentNullException.ThrowIfNull(control);
        return control.FindForm();
    }

    [SuppressMessage("Style", "IDE0039:Use local function", Justification = "Readability")]
    public static void SetDoubleBuffered(this Control control) {
        // Sets the protected DoubleBuffered property to true through reflection, looking it up on
        // Panel.
        typeof(Panel).InvokeMember(
                                           "DoubleBuffered",
                                           BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty,
                                           null,
                                           control,
                                           [true],
                                           CultureInfo.InvariantCulture
                                          );
    }
    public static IEnumerable<T> GetControls<T>(
         this Control parentControl) where T : Control {
        ArgumentNullException.ThrowIfNull(parentControl);
        return GetAllControls<T>(parentControl);
    }
    [SuppressMessage("Style", "IDE0011:Add braces")]
    public static IEnumerable<T> GetControls<T>(
               this Control parentControl,
               BindingSource bindingSource) where T : Control {
        ArgumentNullException.ThrowIfNull(parentControl);
        foreach(var control in GetAllControls<T>(parentControl)) {
            // Compares by reference. Controls without a public BindingSource property give null
            // and are skipped.
            if(GetPropertyValueOrNull(control, "BindingSource") != bindingSource) {
                continue;
            }
            yield return control;
        }
    }

    private static IEnumerable<T> GetAllControls<T>(Control parent, List<Control>? found = null) where T : Control {
        // The outer call creates the list, and every recursive call adds to the same list. Results
        // come out depth-first, each parent before its children.
        found ??= [];
        foreach(Control control in parent.Controls) {
            if(control is T) {
                found.Add(control);
            }
            if(control.Controls.Count > 0) {
                // The return value is ignored because matches are already in the shared list.
                GetAllControls<T>(control, found);
            }
        }

        return found.Cast<T>();
    }

    private static object? GetPropertyValueOrNull(object? instance, string propertyName) {
        // Finds public instance properties only and returns null when the type has none with that
        // name.
        var propInfo = instance!.GetType().GetProperty(propertyName);
        return propInfo is null ? null : propInfo.GetValue(instance, null);
    }
}
