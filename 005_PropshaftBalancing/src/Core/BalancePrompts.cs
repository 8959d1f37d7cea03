/*
 * Builds the step-by-step text that a propshaft balancing and laser calibration screen shows, by
 * writing lines and message boxes to an IBalanceUIControl supplied at construction. Most Show
 * methods first clear the control and then append resource texts, caller-supplied strings and
 * blank separator lines in a fixed order, so the last method called decides what is on screen.
 * Four culture-aware format strings are loaded once by the static constructor and shared by every
 * instance. An optional mounting procedure text, fixed per instance, is inserted by several
 * screens through AddMountingProcedure.
 */
using System;
using System.Globalization;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Devices;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using PropshaftBalancing.WeightPlacement;
using System.Text;
namespace PropshaftBalancing.Core;

internal sealed class BalancePrompts {
    /// <summary>
    /// Format strings used with CultureInfo.CurrentCulture: singleValueFormat gets one value,
    /// captionArrowFormat gets caption then arrow, promptFormat gets one message, and
    /// directionFormat gets a direction word then a caption.
    /// </summary>
    private static readonly string singleValueFormat;
    private static readonly string captionArrowFormat;
    private static readonly string promptFormat;
    private static readonly string directionFormat;

    /// <summary>
    /// Empty by default, so instances built with the one-argument constructor never add mounting
    /// text.
    /// </summary>
    private readonly string calibrateMountingProcedure = string.Empty;

    private IBalanceUIControl balanceControl;

    public BalancePrompts(IBalanceUIControl balanceControlHook) {
        balanceControl = balanceControlHook;
    }

    /// <summary>
    /// Chains to the other constructor to store the control first; passing null or an empty string
    /// acts the same as omitting the procedure.
    /// </summary>
    public BalancePrompts(IBalanceUIControl balanceControlHook, string calibrateMountingProcedure) : this(balanceControlHook) {
        this.calibrateMountingProcedure = calibrateMountingProcedure;
    }

    /// <summary>
    /// The feature is read again on every call. If parsing fails, oemType keeps default(OemType),
    /// so the result then depends only on whether VGOFA is that default value.
    /// </summary>
    public static bool IsVgofaOem() {
        Enum.TryParse<OemType>(FeaturesLookup.GetInstance().GetFeature(au.amv(41696)), out var oemType);
        return oemType == OemType.VGOFA;
    }

    /// <summary>
    /// The extra line is added only for the VGOFA OEM. Setup text is skipped only when SetupText is
    /// null; an empty string still adds two blank lines.
    /// </summary>
    public void ShowWeightPlacement(IWeightPlacement currentWeightInfo) {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41624), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(AppResources.GetString(au.amv(41657), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41643), ax.anb(1) != 0, ax.anb(0) != 0));
        if (IsVgofaOem()) {
            balanceControl.AddText(AppResources.GetString(au.amv(41556), ax.anb(1) != 0, ax.anb(0) != 0));
        }
        balanceControl.AddText(AppResources.GetString(au.amv(41585), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Empty);
        string setupText = currentWeightInfo.SetupText;
        if (setupText != null) {
            balanceControl.AddText(setupText);
            balanceControl.AddText(string.Empty);
        }
        balanceControl.AddText(AppResources.GetString(au.amv(41490), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    public void ShowCalibrationStart() {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41533), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41508), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(AppResources.GetString(au.amv(41930), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    /// <summary>
    /// The caller's message sits between two resource lines, and any mounting procedure follows
    /// after a blank line.
    /// </summary>
    public void ShowLaserCalibration(string laserCalibrateMessage) {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41964), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(laserCalibrateMessage);
        balanceControl.AddText(AppResources.GetString(au.amv(41874), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Empty);
        AddMountingProcedure();
    }

    public void ShowLaserCheck() {
        balanceControl.ClearText();
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(AppResources.GetString(au.amv(41918), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41891), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41801), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    /// <summary>
    /// Unlike ShowLaserCalibration, the mounting procedure comes first here, and the message is
    /// wrapped through singleValueFormat.
    /// </summary>
    public void ShowLaserCalibrationResult(string laserCalibrateMessage) {
        balanceControl.ClearText();
        balanceControl.AddText(string.Empty);
        AddMountingProcedure();
        balanceControl.AddText(AppResources.GetString(au.amv(41840), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, singleValueFormat, laserCalibrateMessage));
        balanceControl.AddText(AppResources.GetString(au.amv(41742), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    /// <summary>
    /// bottomMessage must not be null, because Contains is called on it.
    /// </summary>
    public void ShowWeightPosition(string caption, string arrow, string topMessage, string bottomMessage) {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41786), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41180), ax.anb(1) != 0, ax.anb(0) != 0));
        AddMountingProcedure();
        balanceControl.AddText(string.Empty);
        string text = AppResources.GetString(au.amv(41160), ax.anb(1) != 0, ax.anb(0) != 0);
        balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, captionArrowFormat, caption, arrow));
        // Case-insensitive match: when bottomMessage contains that resource text, the screen stops
        // after the caption and arrow line, leaving out the instruction line and both messages.
        if (bottomMessage.Contains(text, StringComparison.OrdinalIgnoreCase)) {
            return;
        }
        balanceControl.AddText(AppResources.GetString(au.amv(41094), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(topMessage);
        balanceControl.AddText(bottomMessage);
    }

    /// <summary>
    /// Argument two is shown first, and one goes through singleValueFormat. The text lines are
    /// always written, so an empty errorMessage still adds an empty line. The message box opens
    /// only when errorMessage has content.
    /// </summary>
    public void ShowCalibrationError(string errorMessage, string one, string two) {
        balanceControl.ClearText();
        balanceControl.AddText(two);
        balanceControl.AddText(AppResources.GetString(au.amv(41136), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, singleValueFormat, one));
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(errorMessage);
        AddMountingProcedure();
        if (!string.IsNullOrEmpty(errorMessage)) {
            balanceControl.ShowMessageBox(errorMessage, AppResources.GetString(au.amv(41052), ax.anb(1) != 0, ax.anb(0) != 0));
        }
    }

    /// <summary>
    /// Does not clear the text area, and reads its strings from Resources rather than AppResources.
    /// </summary>
    public void ShowUnsupported() {
        balanceControl.ShowMessageBox(Resources.UnsupportedText, Resources.UnsupportedCaption);
    }

    public void ShowMeasuring() {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41078), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    /// <summary>
    /// Relies on ShowPrompt clearing the control, so the caption line is appended after the prompt
    /// header.
    /// </summary>
    public void ShowPromptWithCaption(string mainMessage, string caption) {
        ShowPrompt(mainMessage);
        balanceControl.AddText(AppResources.GetString(au.amv(40988), ax.anb(1) != 0, ax.anb(0) != 0) + au.amv(41022) + caption + au.amv(41019));
    }

    public void ShowPromptInstructions(string mainMessage) {
        ShowPrompt(mainMessage);
        balanceControl.AddText(AppResources.GetString(au.amv(41017), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(AppResources.GetString(au.amv(41431), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    public void ShowWaiting() {
        balanceControl.ClearText();
        balanceControl.AddText(AppResources.GetString(au.amv(41468), ax.anb(1) != 0, ax.anb(0) != 0));
    }

    /// <summary>
    /// The error line and its blank separator appear only for a non-empty errorMessage. up picks
    /// one of two resource words, which directionFormat combines with caption.
    /// </summary>
    public void ShowRotation(string errorMessage, string caption, bool up) {
        balanceControl.ClearText();
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(AppResources.GetString(au.amv(41442), ax.anb(1) != 0, ax.anb(0) != 0));
        if (!string.IsNullOrEmpty(errorMessage)) {
            balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, promptFormat, errorMessage));
            balanceControl.AddText(string.Empty);
        }
        balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, directionFormat, up ? AppResources.GetString(au.amv(41406), ax.anb(1) != 0, ax.anb(0) != 0) : AppResources.GetString(au.amv(41358), ax.anb(1) != 0, ax.anb(0) != 0), caption));
    }

    /// <summary>
    /// Shared header for ShowPromptWithCaption and ShowPromptInstructions. It clears the control
    /// itself, so those callers only append lines after it.
    /// </summary>
    private void ShowPrompt(string prompt) {
        balanceControl.ClearText();
        balanceControl.AddText(string.Format(CultureInfo.CurrentCulture, promptFormat, prompt));
        balanceControl.AddText(string.Empty);
        balanceControl.AddText(AppResources.GetString(au.amv(41388), ax.anb(1) != 0, ax.anb(0) != 0));
        balanceControl.AddText(string.Empty);
    }

    private void AddMountingProcedure() {
        // The line after the procedure is written only when a procedure is present, so screens
        // without one get no extra spacing.
        if (!string.IsNullOrEmpty(calibrateMountingProcedure)) {
            balanceControl.AddText(calibrateMountingProcedure);
            balanceControl.AddText(au.amv(41304));
        }
    }

    /// <summary>
    /// Runs once, before the first use of BalancePrompts. If a lookup here throws, the type fails
    /// to initialise and every later use raises TypeInitializationException.
    /// </summary>
    static BalancePrompts() {
        singleValueFormat = (AppResources.GetString(au.amv(41325), ax.anb(1) != 0, ax.anb(0) != 0));
        promptFormat = (AppResources.GetString(au.amv(41225), ax.anb(1) != 0, ax.anb(0) != 0));
        captionArrowFormat = (AppResources.GetString(au.amv(41257), ax.anb(1) != 0, ax.anb(0) != 0));
        directionFormat = (AppResources.GetString(au.amv(42739), ax.anb(1) != 0, ax.anb(0) != 0));
    }
}
