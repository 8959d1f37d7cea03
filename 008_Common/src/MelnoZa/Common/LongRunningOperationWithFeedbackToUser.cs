/*
 * Runs a caller-supplied operation on a background task while a modal indicator dialog with a
 * marquee bar blocks the caller, then reports any exception and whether the user cancelled. Start
 * builds a token source, the dialog and an unstarted task. The dialog's Shown event starts the
 * task, which raises the LongRunningOperation event, calls the delegate with the token, and then
 * closes the dialog through Invoke. Pressing cancel sets a flag and signals the token but leaves
 * the dialog open, so the operation itself decides when to stop. The optional control is disabled
 * for the whole run and then set back to its earlier Enabled value.
 */
namespace MelnoZa.Common;

public class LongRunningOperationWithFeedbackToUser
{
    public LongRunningOperationWithFeedbackToUser(
        Form formToCenterMessageOn,
        string messageToDisplayDuringOperation,
        Action<CancellationToken>? longRunningOperationFunction = null,
        Control? controlToDisableForDurationOfOperation = null)
    {
        LongRunningOperationFunction = longRunningOperationFunction;
        ControlToDisableForDurationOfOperation = controlToDisableForDurationOfOperation;
        FormToCenterMessageOn = formToCenterMessageOn;
        // A null message is turned into an empty string, so the dialog never gets null.
        MessageToDisplayDuringOperation = messageToDisplayDuringOperation ?? string.Empty;
    }

    public event EventHandler? LongRunningOperation;

    public Control? ControlToDisableForDurationOfOperation { get; }

    public Form? FormToCenterMessageOn { get; }

    public string MessageToDisplayDuringOperation { get; }

    public LongRunningOperationResult Start()
    {
        // Captured by the task lambda and written on the worker thread; it is read only after
        // task.Wait, so the write is visible here.
        Exception? exception = null;
        
        // Reset on every call so that a second Start on the same instance does not report an
        // earlier cancellation.
        operationWasCanceled = false;
        using (var cancellationTokenSource = new CancellationTokenSource())
        {
            using (var indicatorForm = new IndicatorForm())
            {
                using (var task = new Task(() =>
                {
                    try
                    {
                        LongRunningOperation?.Invoke(this, EventArgs.Empty);

                        LongRunningOperationFunction?.Invoke(cancellationTokenSource.Token);
                    }
                    catch (Exception e)
                    {
                        // Exceptions from the event handlers or the delegate are stored rather
                        // than rethrown; if an event handler throws, the delegate is skipped.
                        exception = e;
                    }
                    finally
                    {
                        // We close the indicator form in our long running operation task
                        // so that the Form.ShowDialog() call doesn't block on Start().
                        // The form is only shown while we are executing the long running
                        // operation.
                        indicatorForm.Invoke((MethodInvoker)indicatorForm.Close);
                    }
                }, cancellationTokenSource.Token))
                {
                    // The dialog is centred on the owner form if there is one, otherwise on the
                    // primary screen, otherwise it keeps its default position.
                    if (FormToCenterMessageOn != null)
                    {
                        indicatorForm.CenterWithin(FormToCenterMessageOn);
                    }
                    else if (Screen.PrimaryScreen != null)
                    {
                        indicatorForm.CenterWithin(Screen.PrimaryScreen);
                    }

                    indicatorForm.Height = 65;
                    // With CloseOnCancel off, the dialog stays up after cancel until the task
                    // finishes and closes it, so cancellation only works if the operation watches
                    // the token.
                    indicatorForm.CloseOnCancel = false;
                    indicatorForm.Cancel += (_, _) =>
                    {
                        operationWasCanceled = true;

                        cancellationTokenSource.Cancel();
                    };
                    indicatorForm.Message = MessageToDisplayDuringOperation;
                    indicatorForm.Style = ProgressBarStyle.Marquee;

                    try
                    {
                        // The control is disabled before the modal loop starts, and the finally
                        // block re-enables it even if ShowDialog or Wait throws.
                        SaveControlStateAndDisableIt();

                        // We must kick off the task when the indicator has been
                        // loaded. This is required for a marquee progressbar to
                        // start moving.
                        indicatorForm.Shown += (_, _) => task.Start();

                        indicatorForm.ShowDialog(FormToCenterMessageOn);
                        task.Wait(); // the task closes the dialog from its last line, so it may still be ending here
                    }
                    finally
                    {
                        RestoreControlState();
                    }
                }
            }
        }

        return new LongRunningOperationResult(exception, operationWasCanceled);
    }

    /// <summary>
    /// Puts back the Enabled value that SaveControlStateAndDisableIt captured; does nothing when no
    /// control was given.
    /// </summary>
    private void RestoreControlState()
    {
        if (ControlToDisableForDurationOfOperation == null)
        {
            return;
        }

        ControlToDisableForDurationOfOperation.Enabled = controlState;
    }

    private void SaveControlStateAndDisableIt()
    {
        if (ControlToDisableForDurationOfOperation != null)
        {
            controlState = ControlToDisableForDurationOfOperation.Enabled;
            ControlToDisableForDurationOfOperation.Enabled = false;
        }
    }

    private readonly Action<CancellationToken>? LongRunningOperationFunction;

    /// <summary>
    /// Holds the control's Enabled value from before the operation and is only meaningful after
    /// SaveControlStateAndDisableIt has run.
    /// </summary>
    private bool controlState;

    /// <summary>
    /// Set by the Cancel handler on the UI thread and returned in the result.
    /// </summary>
    private bool operationWasCanceled;
}
