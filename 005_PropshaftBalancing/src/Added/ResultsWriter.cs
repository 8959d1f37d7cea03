/*
 * Turns each stage of a balancing run into lines of text on an IBalanceUIControl, reading every
 * message from AppResources by key. Methods that begin a stage go through Start, which clears the
 * control and writes one line, so they must come before that stage's result methods. Result
 * methods go through Add, which writes the writer's title and then the non-empty lines, leaving
 * earlier text in place. BalanceUIController is the same writer with an empty title, offering each
 * Show method under another name.
 */
using System.Globalization;
using PropshaftBalancing.Controls;
using PropshaftBalancing.WeightPlacement;
using Velbebex.Common;

namespace PropshaftBalancing.Analyser;

/// <summary>
/// Writes the instructions and results of the balancing steps into the view's text box. A step that starts
/// clears the text; a result is added under the writer's title, so the results of two planes stand together.
/// </summary>
public class ResultsWriter
{
    private readonly IBalanceUIControl balanceUi;
    /// <summary>
    /// An empty or null title makes Add write no heading line.
    /// </summary>
    private readonly string title;

    public ResultsWriter(IBalanceUIControl balanceUi, string title)
    {
        this.balanceUi = balanceUi;
        this.title = title;
    }

    /// <summary>
    /// A null placement, or one whose SetupText is null, leaves only the heading after the clear.
    /// </summary>
    public void ShowInitialRunInstructions(IWeightPlacement weightPlacement)
    {
        Start(Text("Balance.Results.InitialRun"));
        if (weightPlacement?.SetupText is { } setupText)
        {
            balanceUi.AddText(setupText);
        }
    }

    public void ShowInitialRunRunning() => Start(Text("Balance.Results.InitialRunRunning"));

    /// <summary>
    /// Unlike Add, the trial weight text goes to AddText unchecked, so an empty string still
    /// reaches the control.
    /// </summary>
    public void ShowTrialWeightInstructions(string trialWeightText)
    {
        Start(Text("Balance.Results.TrialWeight"));
        balanceUi.AddText(trialWeightText);
        balanceUi.AddText(Text("Balance.Results.RunAndPress"));
    }

    public void ShowTrialRunRunning() => Start(Text("Balance.Results.TrialRunRunning"));

    public void ShowFinalCheckRunning() => Start(Text("Balance.Results.FinalCheckRunning"));

    public void ShowVerificationRunning() => Start(Text("Balance.Results.VerificationRunning"));

    /// <summary>
    /// Appends rather than clears, so the warning sits under the title below the running-stage
    /// text.
    /// </summary>
    public void ShowImbalanceTooHigh(string imbalance) => Add(Format("Balance.Results.TooHigh", imbalance));

    /// <summary>
    /// Lines keep this order: remove-trial text, imbalance, placement, then the check prompt. Any
    /// empty piece is dropped by Add, e.g. an empty removal text leaves three lines.
    /// </summary>
    public void ShowCorrectionWeight(string removeTrialWeightText, string imbalance, string weightPlacementDescription)
    {
        Add(removeTrialWeightText, Format("Balance.Results.Imbalance", imbalance), weightPlacementDescription,
            Text("Balance.Results.ThenCheck"));
    }

    public void ShowImbalanceWithinTolerance(string imbalance, string threshold, string removeTrialWeightText,
                                             string weightPlacementDescription)
    {
        // Values fill the resource's placeholders by position: imbalance first, threshold second.
        Add(Format("Balance.Results.WithinTolerance", imbalance, threshold), removeTrialWeightText, weightPlacementDescription);
    }

    public void ShowBalanced(string imbalance, string threshold) => Add(Format("Balance.Results.Balanced", imbalance, threshold));

    public void ShowNotBalanced(string imbalance) => Add(Format("Balance.Results.NotBalanced", imbalance));

    public void ShowImbalanceChange(string previous, string change, bool increased)
    {
        // The change is passed before the previous value, so in both resources {0} is the change
        // and {1} the earlier imbalance.
        Add(Format(increased ? "Balance.Results.Increased" : "Balance.Results.Decreased", change, previous));
    }

    private static string Text(string key) => AppResources.GetString(key, true, false);

    /// <summary>
    /// A resource with more placeholders than values given makes string.Format throw
    /// FormatException.
    /// </summary>
    private static string Format(string key, params object[] values) =>
        string.Format(CultureInfo.CurrentCulture, Text(key), values);

    /// <summary>
    /// Clearing first means a new stage wipes every earlier result, including another plane's.
    /// </summary>
    private void Start(string text)
    {
        balanceUi.ClearText();
        balanceUi.AddText(text);
    }

    /// <summary>
    /// The title is written once per call, even when every line is empty. Example: title "Plane 2"
    /// with lines "" and "x" writes "Plane 2" then "x".
    /// </summary>
    private void Add(params string[] lines)
    {
        if (!string.IsNullOrEmpty(title))
        {
            balanceUi.AddText(title);
        }

        foreach (var line in lines)
        {
            if (!string.IsNullOrEmpty(line))
            {
                balanceUi.AddText(line);
            }
        }
    }
}

/// <summary>The results writer of the single-plane strobe analyser, under the names it calls.</summary>
public sealed class BalanceUIController : ResultsWriter
{
    /// <summary>
    /// The empty title means this writer's results get no heading line.
    /// </summary>
    public BalanceUIController(IBalanceUIControl balanceUi)
        : base(balanceUi, string.Empty)
    {
    }

    /// <summary>
    /// Each member below only forwards to the inherited method of the matching stage, so text and
    /// order are the base class's.
    /// </summary>
    public void FinalWeight(IWeightPlacement weightPlacement) => ShowInitialRunInstructions(weightPlacement);

    public void EnterFinalBalance() => ShowInitialRunRunning();

    public void SetTrialWeight(string trialWeightText) => ShowTrialWeightInstructions(trialWeightText);

    public void Enter() => ShowTrialRunRunning();

    public void ShowImbalanceBelowLowThreshold(string imbalance, string threshold, string removeTrialWeightText,
                                               string weightPlacementDescription) =>
        ShowImbalanceWithinTolerance(imbalance, threshold, removeTrialWeightText, weightPlacementDescription);

    public void FinalStrobeWeight(string removeTrialWeightText, string imbalance, string weightPlacementDescription) =>
        ShowCorrectionWeight(removeTrialWeightText, imbalance, weightPlacementDescription);

    public void EnterCheck() => ShowFinalCheckRunning();

    public void ShowCheckPassed(string imbalance, string threshold) => ShowBalanced(imbalance, threshold);

    public void ShowCheckFailed(string imbalance) => ShowNotBalanced(imbalance);

    public void EnterFinalCheck() => ShowVerificationRunning();
}
