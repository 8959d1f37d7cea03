/*
 * Shows a modal, drill-down menu of balancing choices as a column of buttons, and records the
 * balance configuration the user picks. Each displayed list is pushed onto _previousLists, so the
 * top of the stack is always what is on screen. Clicking a category replaces the buttons with its
 * configs and sub-categories, while a cancelling close steps back one level instead of closing.
 * Choosing a config stores it in Config and closes the form, optionally after running a setup
 * wizard whose result becomes the dialog result.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Security;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Device;
using Velbebex.Common;
using PropshaftBalancing.Wizard;
using HC_CommonProperties = MelnoZa.Common.Properties.Resources;

namespace PropshaftBalancing;

public partial class OemBalanceSelection : Form
{
    private readonly IConverterChanged _plugIn;
    private readonly GenericBalancingUI _genericBalancingUi;
    private BalanceSetupWizard _balanceSetupWizard;
    /// <summary>
    /// Navigation history: the top entry is the list currently shown and the entry below it is its
    /// parent.
    /// </summary>
    private readonly Stack<IEnumerable<IHasDescription>> _previousLists = new();
    private readonly AllowedIntelligentProbes _allowedIntelligentProbes;

    private IBalanceConfig _config;

    /// <summary>
    /// Only categories is null-checked; genericBalancingUi is later used with a null-conditional.
    /// Config starts as previousConfiguration, which is what keeps advanced-category defaults from
    /// overwriting it.
    /// </summary>
    public OemBalanceSelection(IEnumerable<BalancingCategory> categories, GenericBalancingUI genericBalancingUi, IBalanceConfig previousConfiguration, IConverterChanged plugIn, AllowedIntelligentProbes allowedIntelligentProbes)
    {
        ArgumentNullException.ThrowIfNull(categories);

        _plugIn = plugIn;
        _genericBalancingUi = genericBalancingUi;
        Config = previousConfiguration;
        _allowedIntelligentProbes = allowedIntelligentProbes;

        InitializeComponent();

        AddOptionsToList(PreviousList(categories));
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public IBalanceConfig Config
    {
        get => _config;
        private set => _config = value;
    }

    /// <summary>
    /// Because DialogResult is Cancel, OnFormClosing treats this like any cancel: below the top
    /// level it shows the parent list rather than closing.
    /// </summary>
    public void Cancel()
    {
        _balanceSetupWizard?.Close();
        DialogResult = DialogResult.Cancel;
        Close();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        ArgumentNullException.ThrowIfNull(e);

        // The first pop discards the list on screen and the second takes its parent, which
        // AddOptionsToList pushes back. Count > 1 guarantees both pops succeed, and setting
        // e.Cancel keeps the form open.
        if (DialogResult == DialogResult.Cancel && _previousLists.Count > 1)
        {
            _previousLists.Pop();
            var items = _previousLists.Pop();

            if (items != null)
            {
                AddOptionsToList(items);
                e.Cancel = true;
                return;
            }
        }

        _previousLists.Clear();
        base.OnFormClosing(e);
    }

    /// <summary>
    /// Re-yields a typed sequence as IHasDescription items so that a list of a concrete type can be
    /// passed to AddOptionsToList.
    /// </summary>
    private static IEnumerable<IHasDescription> PreviousList<T>(IEnumerable<T> list) where T : IHasDescription
    {
        foreach (var item in list)
        {
            yield return item;
        }
    }

    /// <summary>
    /// Configs come before sub-categories, so config buttons sit above category buttons. The
    /// sequence is lazy and is materialised by AddOptionsToList.
    /// </summary>
    private static IEnumerable<IHasDescription> CategoryAndConfigs<T0, T1>(IEnumerable<T0> configs, IEnumerable<T1> subCategories)
        where T0 : IHasDescription
        where T1 : IHasDescription
    {
        foreach (var item in configs)
        {
            yield return item;
        }

        foreach (var item in subCategories)
        {
            yield return item;
        }
    }

    /// <summary>
    /// Puts each part of the text on its own line, with underscores shown as spaces.
    /// </summary>
    /// <param name="text">Text to split</param>
    /// <returns>Formatted Text</returns>
    private static string FormatText(string text)
    {
        // StringSplitOptions.None keeps empty entries, so "Rear_Axle  Front" becomes "Rear Axle",
        // an empty line and "Front", each followed by a newline, including the last one.
        var words = text.Split(' ', StringSplitOptions.None);
        var result = string.Empty;

        for (var i = 0; i < words.Length; i++)
        {
            var word = words[i];
            result += word.Replace('_', ' ').Trim() + Environment.NewLine;
        }

        return result;
    }

    private void AddOptionsToList(IEnumerable<IHasDescription> categories)
    {
        // Materialised once so that the stack entry and the buttons share the same items, and the
        // lazy sequence is not enumerated again.
        var advancedCategories = categories.ToList();
        var index = 0;

        _previousLists.Push(advancedCategories);
        // Removing the old rows, styles and buttons before adding new ones means each level
        // replaces the previous one rather than appending to it.
        tlpButtonList.RowCount = 0;
        tlpButtonList.RowStyles.Clear();
        tlpButtonList.Controls.Clear();

        foreach (var item in advancedCategories)
        {
            IHasDescription category = item;
            // Uses the localized text when the lookup gives a non-blank result, and falls back to
            // the raw Description otherwise.
            var text = AppResources.GetString(category.Description, true, false);
            if (string.IsNullOrWhiteSpace(text))
                text = category.Description;

            // Only the first button gets a top margin of 5; every later one gets 10. Tag carries
            // the item so OnButtonClick can tell what was chosen.
            var button = new Button
            {
                Text = FormatText(text),
                Size = new Size(300, 50),
                Margin = new Padding(5, index == 0 ? 5 : 10, 5, 10),
                Tag = item
            };

            // Buttons get an image only when ImageBytes holds at least one byte. Its left padding
            // is then zeroed, leaving the other sides as they were.
            if (category.ImageBytes is { Length: > 0 })
            {
                button.Image = new Bitmap(new MemoryStream(category.ImageBytes));
                button.ImageAlign = ContentAlignment.BottomLeft;
                button.TextAlign = ContentAlignment.TopCenter;
                button.Padding = new Padding(0, button.Padding.Top, button.Padding.Right, button.Padding.Bottom);
            }

            button.Click += OnButtonClick;

            tlpButtonList.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tlpButtonList.Controls.Add(button, 0, index);
            index++;
        }

        Button cancelButton = new()
        {
            Text = HC_CommonProperties.Caption_Cancel,
            Size = new Size(100, 25),
            Anchor = AnchorStyles.Right,
            Margin = new Padding(5)
        };

        tlpButtonList.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        // Registered as the form's CancelButton, so pressing Escape clicks it; it always occupies
        // the row after the last option.
        CancelButton = cancelButton;
        tlpButtonList.Controls.Add(cancelButton, 0, index);
    }

    private void OnButtonClick(object sender, EventArgs e)
    {
        if (sender is not Button btn)
            return;

        // Tag types are tested in this order, and the first matching branch wins.
        if (btn.Tag is AdvancedCategory cat)
        {
            var categoryPassword = cat.Password;

            if (!string.IsNullOrEmpty(categoryPassword))
            {
                using var pwrDialog = new PasswordInputBox();

                var result = pwrDialog.ShowDialog(this, HC_CommonProperties.Please_enter_the_password,
                                                  HC_CommonProperties.Password_Required, false);
                if (result.ReturnCode == DialogResult.Cancel)
                    return;

                // Ordinal, case-sensitive comparison. Both a cancelled prompt and a wrong password
                // leave the form open on the current list.
                if (result.Text.Equals(categoryPassword, StringComparison.Ordinal) == false)
                {
                    MessageBox.Show(this, HC_CommonProperties.Incorrect_Password, Velbebex.Common.Properties.Resources.CommonTerms_Error, MessageBoxButtons.OK);
                    return;
                }
            }

            if (cat.Defaults != null)
            {
                // Defaults are applied only when no configuration exists yet, so a previous or
                // already chosen one is kept.
                if (Config == null)
                {
                    var config = cat.Defaults;
                    Config = config;
                }
            }

            // Retry is not Cancel, so OnFormClosing lets the form close without stepping back.
            DialogResult = DialogResult.Retry;
            Close();
        }
        else if (btn.Tag is BalancingCategory category)
        {
            var result = DialogResult.OK;

            // Without warning text, result stays OK and the category opens directly; with a
            // warning, only OK opens it.
            if (string.IsNullOrEmpty(category.WarningText) == false)
            {
                var warningText = AppResources.GetString(category.WarningText, true, false);
                if (string.IsNullOrWhiteSpace(warningText))
                    warningText = category.WarningText;

                result = MessageBox.Show(this, FormatText(warningText), HC_CommonProperties.Message_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            }

            if (result == DialogResult.OK)
                AddOptionsToList(CategoryAndConfigs(category.BalanceConfigs, category.SubCategories));
        }
        else if (btn.Tag is BaseBalanceConfig config)
        {
            Config = config;

            // The feature flag defaults to false when it is not set.
            if (FeaturesLookup.GetInstance().GetFeature(GenericBalancingUI.StrobelessSetupTag, false))
            {
                _genericBalancingUi?.SetConfig(null);
                var setupDeviceNoTrigger = StrobeInitialisation.SetUpDeviceNoTrigger;

                // The predicate accepts every input. The controller is disposed when this branch
                // ends, after the wizard has returned.
                using var deviceController = new BalanceDeviceController(setupDeviceNoTrigger, static _ => true);

                _balanceSetupWizard = new BalanceSetupWizard(_plugIn, Config, deviceController, _allowedIntelligentProbes);
                // The field holds the wizard only while ShowDialog runs, so Cancel can close it
                // from outside. A Cancel returned by the wizard then passes through OnFormClosing
                // like any other cancel.
                using (_balanceSetupWizard)
                {
                    DialogResult = _balanceSetupWizard.ShowDialog(this);
                    _balanceSetupWizard = null;
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
            }

            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Disposes a wizard still referenced here, for example if the form is disposed while
            // the wizard is open.
            _balanceSetupWizard?.Dispose();
            components?.Dispose();
        }

        base.Dispose(disposing);
    }
}
