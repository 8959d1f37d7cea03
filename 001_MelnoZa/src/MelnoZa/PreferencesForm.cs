/*
 * A modal preferences dialog that copies stored user preferences and shared unit options into its
 * controls, then writes the edited values back when OK or Apply is pressed. The constructor fills
 * the option lists before loading values, because selecting units, measurement system and language
 * only works once those lists hold their items. On apply, text fields go to the Preferences store,
 * the measurement system and unit selections go to the ICommonOptions service from SimpleIoC,
 * subscribers are notified, and a changed language may restart the application. The diagnostic log
 * directory box keeps the user's path in its second item.
 */
using System.Globalization;
using System.Text;

using Velbebex;
using Velbebex.Common;

using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using HellCat.Properties;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;




namespace MelnoZa;

public partial class PreferencesForm :
    Form {
    #region Private Static Fields

    /// <summary>
    /// Parsed once for all instances; setAboutText fills it with the product name as its only
    /// argument.
    /// </summary>
    private static readonly CompositeFormat
        AboutCopyrightFormat = CompositeFormat.Parse(
            Resources.LocalizedString156());

    #endregion

    #region Private Fields

    /// <summary>
    /// The caller's preference store, read when controls are filled and written on apply; the form
    /// does not copy it, so changes are visible to the caller at once.
    /// </summary>
    private readonly Preferences
        _preferences;

    /// <summary>
    /// Backing delegate for NewPreferencesApplied, updated with compare-and-swap in the accessors.
    /// </summary>
    private EventHandler
        _newPreferencesApplied;

    #endregion

    #region Constructors

    public PreferencesForm(
        Preferences preferences) {
        InitializeComponent();

        _preferences =
            preferences;

        Icon =
            AppResources.GetIcon(
                StringResources.GetString(40170));

        // The designer puts exactly one item in this box, so on a fresh form the count is 1 and
        // the stored directory becomes item 1; the else branch only overwrites an existing second
        // item.
        if(_diagLogDirectoryCombobox.Items.Count ==
            1) {
            _diagLogDirectoryCombobox.Items.Add(
                _preferences.GetValue(UserPreferenceKeywords.DiagLogDirectory));
        } else {
            _diagLogDirectoryCombobox.Items[1] =
                _preferences.GetValue(UserPreferenceKeywords.DiagLogDirectory);
        }

        // Selecting index 1 raises SelectedIndexChanged, but that handler returns early for any
        // index other than 0, so no folder dialog opens here.
        _diagLogDirectoryCombobox.SelectedIndex =
            1;

        // The lists must be filled first, since fillPreferences picks items out of them.
        fillOptionComboBoxes();
        fillPreferences();

        // Boolean.Parse accepts only "True" or "False" (any case, trimmed) and throws otherwise,
        // so a malformed stored value fails construction.
        _verboseLoggingCheckBox.Checked =
            Boolean.Parse(
                _preferences.GetValue(
                    UserPreferenceKeywords.VerboseLogging,
                    StringResources.GetString(40077)));

        setAboutText();
        // Runs after the about text is set so the preferred size includes the final label text.
        resizeToContent();
    }

    #endregion

    #region Public Events

    public event EventHandler NewPreferencesApplied {
        add {
            // Lock-free add: read the current delegate, build the combined one, and swap it in
            // only if the field still holds what was read; if another thread changed it meanwhile,
            // retry with the new value.
            EventHandler lastLocation;

            EventHandler location = _newPreferencesApplied;

            do {
                lastLocation =
                    location;

                EventHandler combinedHandler =
                    (EventHandler)Delegate.Combine(
                        lastLocation, value);

                location =
                    Interlocked.CompareExchange(
                       ref _newPreferencesApplied,
                       combinedHandler,
                       lastLocation);
            } while(location != lastLocation);
        }

        remove {
            // Same compare-and-swap loop as add, with Delegate.Remove; removing a handler that is
            // not subscribed leaves the delegate unchanged.
            EventHandler lastLocation;

            EventHandler location = _newPreferencesApplied;

            do {
                lastLocation =
                    location;

                EventHandler userHandler =
                    (EventHandler)Delegate.Remove(
                        lastLocation, value);

                location =
                    Interlocked.CompareExchange(
                       ref _newPreferencesApplied,
                       userHandler,
                       lastLocation);
            } while(location != lastLocation);
        }
    }

    #endregion

    #region Protected Methods

    protected override void OnKeyDown(
        KeyEventArgs e) {
        // KeyPreview is on, so F1 reaches the form even when a child control has focus; marking it
        // handled keeps it from being processed further.
        if(e.KeyCode == Keys.F1) {
            e.Handled =
                true;

            HellCatHelp.ShowHelp(
                this,
                @"preferences.htm");
        }

        base.OnKeyDown(e);
    }

    protected virtual void OnNewPreferencesApplied(
        EventArgs e) {
        // Copying the field to a local means a handler removed on another thread between the null
        // check and the call cannot leave a null delegate to invoke.
        EventHandler handler =
            _newPreferencesApplied;

        if(handler == null) {
            return;
        }

        handler(this, e);
    }

    #endregion

    #region Private Event Handlers

    private void PreferencesForm_Load(
        Object sender,
        EventArgs e) {
        // fillPreferences also ran in the constructor; this second pass reloads the controls from
        // the store and common options when the form loads.
        fillPreferences();
        updateResetButtonLocation();

        // after fill the form controls, set focus in a useful control
        if(_tabControlConfiguration.SelectedIndex == 0) {
            _traxClientIpAddressTextBox.Focus();
        }
    }

    private void _measurementSystemCombobox_SelectedIndexChanged(
        Object sender,
        EventArgs e) {
        MeasurementSystemItem
            measureSystem = (MeasurementSystemItem)
                _measurementSystemCombobox.SelectedItem;

        if(measureSystem != null) {
            MeasurementSystems
                measurementSystems =
                    measureSystem.Value;

            Tracer.WriteInfo(
                $"Changing _'MeasurementDisplaySystem'_ to {measurementSystems}",
                "",
                true);

            // The raw selection is stored before the Invalid case is resolved below, so the store
            // holds the chosen enum name, which applyNewPreferences later parses.
            _preferences[UserPreferenceKeywords.MeasurementSystem] =
                measurementSystems.ToString();

            // Invalid falls back to the current region: for example a region whose IsMetric is
            // true gets Metric, and the switch below then preselects Celsius-style temperature,
            // bar and km/h.
            if(measurementSystems == MeasurementSystems.Invalid) {
                if(RegionInfo.CurrentRegion.IsMetric) {
                    measurementSystems =
                        MeasurementSystems.Metric;
                } else {
                    measurementSystems =
                        MeasurementSystems.Imperial;
                }

                Tracer.WriteInfo(
                    $"Setting 'Measurement Display System' to {measurementSystems}",
                    "",
                    true);
            }

            // Only Metric and Imperial change the unit boxes; any other enum value leaves the
            // user's current unit choices as they are.
            switch(measurementSystems) {
                case MeasurementSystems.Metric:
                    _temperatureTypeCombobox.SelectedItem =
                        StaticUnits.Temperature;

                    _pressureTypeCombobox.SelectedItem =
                        StaticUnits.PressureBar;

                    _speedTypeCombobox.SelectedItem =
                        RoadSpeedUnits.Kph;

                    break;

                case MeasurementSystems.Imperial:
                    _temperatureTypeCombobox.SelectedItem =
                        StaticUnits.TemperatureF;

                    _pressureTypeCombobox.SelectedItem =
                        StaticUnits.PressurePsi;

                    _speedTypeCombobox.SelectedItem =
                        RoadSpeedUnits.Mph;

                    break;
            }

            // Logs the resulting unit selections, whether or not the switch changed them.
            Tracer.WriteInfo(
                $"{StringResources.GetString(34120)}{_temperatureTypeCombobox.SelectedItem}",
                "",
                true);

            Tracer.WriteInfo(
                $"{StringResources.GetString(34143)}{_pressureTypeCombobox.SelectedItem}",
                "",
                true);

            Tracer.WriteInfo(
                $"{StringResources.GetString(34161)}{_speedTypeCombobox.SelectedItem}",
                "",
                true);
        }
    }

    private void _okButton_Click(
        Object sender,
        EventArgs e) {
        // OK carries DialogResult.OK, so the form closes after this handler returns; Apply runs
        // the same code but leaves the dialog open.
        applyNewPreferences();
    }

    private void _applyButton_Click(
        Object sender,
        EventArgs e) {
        applyNewPreferences();
    }

    private void _resetDialogsButton_Click(
        Object sender,
        EventArgs e) {
        // Clears the store's remembered do-not-show-again choices; nothing in the form needs
        // refreshing afterwards.
        _preferences.ResetDoNotShowAgainDialogs();
    }


    #endregion

    #region Private Methods

    private void applyNewPreferences() {
        _preferences[UserPreferenceKeywords.DiagLogFilePattern] =
            _diagLogFilePatternTextBox.Text;

        _preferences[UserPreferenceKeywords.TraxClient] =
            _traxClientIpAddressTextBox.Text;

        // The combobox Text is saved, which holds the picked or typed path kept in item 1.
        _preferences[UserPreferenceKeywords.DiagLogDirectory] =
            _diagLogDirectoryCombobox.Text;

        // The new verbose setting takes effect in the tracer immediately as well as being stored.
        Tracer.SetVerboseLoggging(
            _verboseLoggingCheckBox.Checked);

        _preferences[UserPreferenceKeywords.VerboseLogging] =
            _verboseLoggingCheckBox.Checked.ToString();

        _preferences[UserPreferenceKeywords.NetworkInterface] =
            _networkInterfaceTextBox.Text;

        _preferences[UserPreferenceKeywords.ReadTestInterval] =
            _intervalRxsRecTextbox.Text;

        var
        svCommonOptions =
            SimpleIoC.Current.Resolve<ICommonOptions>();

        // Enum.Parse throws if the stored string is not a MeasurementSystems member name; the
        // value normally comes from the measurement system handler.
        svCommonOptions.Option(
                UserPreferenceKeywords.MeasurementSystem)
            .Value =
                Enum.Parse<MeasurementSystems>(
                    _preferences[UserPreferenceKeywords.MeasurementSystem]);

        // A combobox with no selection yields null here through the null-conditional, and that
        // null is stored as the option value.
        UnitBase
            temperatureItem =
                ( (ListItem<UnitBase>)_temperatureTypeCombobox.SelectedItem )?
                    .Value;

        svCommonOptions.Option(
                UserPreferenceKeywords.AppTemperatureUnits)
            .Value =
                temperatureItem;

        svCommonOptions.Option(
                UserPreferenceKeywords.AppPressureUnits)
            .Value =
                ( (ListItem<UnitBase>)_pressureTypeCombobox.SelectedItem )?
                    .Value;

        svCommonOptions.Option(
                UserPreferenceKeywords.AppSpeedUnits)
            .Value =
                ( (ListItem<UnitBase>)_speedTypeCombobox.SelectedItem )?
                    .Value;

        // Subscribers are notified before the language step, so they see the new values even if
        // the user chooses to restart.
        OnNewPreferencesApplied(
            EventArgs.Empty);

        // Runs last because it may call Application.Restart.
        resetLanguageCultureInfo();
    }

    private void resetLanguageCultureInfo() {
        CultureInfo
            preferenceCulture =
                Thread.CurrentThread.CurrentUICulture;
        String
            selectedCulture =
                (String)_languageCombobox.SelectedItem;

        // Nothing is selected in the language list, so the language is left alone.
        if(selectedCulture == null) {
            return;
        }

        String
            currentCulture =
                LanguageAndCulture.GetDisplayNameForLanguageAndCulture(
                    preferenceCulture);

        // The comparison is on display names, so picking the language already in use does nothing.
        if(selectedCulture == currentCulture) {
            return;
        }

        // The display name is the key into LanguageAndCulture.Languages, whose value is passed to
        // CultureInfo as the culture name; a name missing from the dictionary would throw here.
        CultureInfo
            culture =
                new CultureInfo(
                    LanguageAndCulture.Languages[selectedCulture]);
        // The chosen culture is made current only while the restart prompt is shown, then the
        // previous culture is restored below, so answering No leaves the running UI culture
        // unchanged.
        Thread.CurrentThread.CurrentUICulture = culture;

        if(MessageBox.Show(
            Resources.LocalizedString131(),
            Resources.LocalizedString059(),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.None) ==
                DialogResult.Yes) {
            MainForm
                mainForm =
                    HellCatMain.MainForm;

            if(mainForm != null) {
                // The chosen culture is handed to the main form before restarting; if no main form
                // exists the restart still happens.
                mainForm.LanguagePreference =
                    culture;
            }

            Application.Restart();
        }

        Thread.CurrentThread.CurrentUICulture = preferenceCulture;
    }

    private void setAboutText() {
        _aboutLabel.Text =
            String.Format(
                CultureInfo.CurrentCulture,
                AboutCopyrightFormat,
                Application.ProductName);
    }

    private void resizeToContent() {
        Size
            preferredSize =
                _mainTableLayoutPanel.PreferredSize;

        // Padding is added on top of the panel's preferred size; for example a 400 by 300
        // preferred size with 8 pixels on every side gives a 416 by 316 client area.
        ClientSize =
            new Size(
                preferredSize.Width + Padding.Horizontal,
                preferredSize.Height + Padding.Vertical);
    }

    private void fillOptionComboBoxes() {
        fillMeasurementSystemCombobox();
        fillSpeedCombobox();
        fillPressureCombobox();
        fillTemperatureCombobox();
        fillLanguageCombobox();
    }

    private void fillTemperatureCombobox() {
        // Each entry wraps the unit with its symbol as the shown text; the order added is the
        // order shown.
        _temperatureTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                StaticUnits.Temperature,
                StaticUnits.Temperature.Symbol));

        _temperatureTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                StaticUnits.TemperatureF,
                StaticUnits.TemperatureF.Symbol));
    }

    private void fillPressureCombobox() {
        _pressureTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                StaticUnits.PressureBar,
                StaticUnits.PressureBar.Symbol));

        _pressureTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                StaticUnits.Pressure,
                StaticUnits.Pressure.Symbol));

        _pressureTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                StaticUnits.PressurePsi,
                StaticUnits.PressurePsi.Symbol));
    }

    private void fillSpeedCombobox() {
        _speedTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                RoadSpeedUnits.Mph,
                RoadSpeedUnits.Mph.Symbol));

        _speedTypeCombobox.Items.Add(
            new ListItem<UnitBase>(
                RoadSpeedUnits.Kph,
                RoadSpeedUnits.Kph.Symbol));
    }

    private void fillMeasurementSystemCombobox() {
        MeasurementSystems[]
            systems =
                Enum.GetValues<MeasurementSystems>();

        // Invalid is left out of the list, so it can never be chosen directly, only stored or
        // parsed.
        foreach(var system in systems) {
            if(system != MeasurementSystems.Invalid) {
                _measurementSystemCombobox.Items.Add(
                    new MeasurementSystemItem(
                        system));
            }
        }
    }

    private void fillPreferences() {
        // Each text box is filled only when its key exists, so a missing key keeps whatever text
        // the box already has.
        if(_preferences.ContainsKey(UserPreferenceKeywords.TraxClient)) {
            _traxClientIpAddressTextBox.Text =
                _preferences[UserPreferenceKeywords.TraxClient];
        }

        if(_preferences.ContainsKey(UserPreferenceKeywords.DiagLogFilePattern)) {
            _diagLogFilePatternTextBox.Text =
                _preferences[UserPreferenceKeywords.DiagLogFilePattern];
        }

        if(_preferences.ContainsKey(UserPreferenceKeywords.NetworkInterface)) {
            _networkInterfaceTextBox.Text =
                _preferences[UserPreferenceKeywords.NetworkInterface];
        }

        if(_preferences.ContainsKey(UserPreferenceKeywords.ReadTestInterval)) {
            _intervalRxsRecTextbox.Text =
                _preferences[UserPreferenceKeywords.ReadTestInterval];
        }

        setCurrentMeasurementSystemPreference();

        var
        svCommonOptions =
            SimpleIoC.Current.Resolve<ICommonOptions>();

        // The as-cast gives null rather than throwing when the stored value is not a Unit; the
        // pressure and speed lookups below use a direct cast instead, which throws for a non-Unit
        // value.
        Unit
            temperatureUnit =
                svCommonOptions.Option(
                        UserPreferenceKeywords.AppTemperatureUnits)
                    .Value
                    as Unit;

        // The list holds ListItem wrappers, so whether this selects an entry depends on how those
        // wrappers compare with the unit's Base.
        _temperatureTypeCombobox.SelectedItem =
            temperatureUnit?.Base;

        Unit
            pressureUnit =
                (Unit)svCommonOptions.Option(
                        UserPreferenceKeywords.AppPressureUnits)
                    .Value;

        _pressureTypeCombobox.SelectedItem =
            pressureUnit?.Base;

        Unit
            speedUnits =
                (Unit)svCommonOptions.Option(
                        UserPreferenceKeywords.AppSpeedUnits)
                    .Value;

        _speedTypeCombobox.SelectedItem =
            speedUnits?.Base;

        setLanguageDisplayCulture();
    }

    private void setCurrentMeasurementSystemPreference() {
        // A missing or unparseable stored value is logged and treated as Invalid; since Invalid is
        // not in the list, no item matches and the current selection is kept.
        if(!Enum.TryParse(
            _preferences[UserPreferenceKeywords.MeasurementSystem],
            out MeasurementSystems measurementSystems)) {
            Tracer.WriteWarning(
                "Error reading 'measurementDisplaySystem' user preference, "
                + "resetting to default",
                "",
                true,
                false);

            measurementSystems =
                MeasurementSystems.Invalid;
        }

        Int32
            measurementSystemIndex =
                0;

        // The loop keeps scanning after a match, so if two items had the same value the later one
        // would stay selected.
        while(measurementSystemIndex <
            _measurementSystemCombobox.Items.Count) {
            MeasurementSystemItem
                item =
                    (MeasurementSystemItem)_measurementSystemCombobox.Items[
                        measurementSystemIndex];

            if(item   !=
                null &&
                item.Value ==
                    measurementSystems) {
                _measurementSystemCombobox.SelectedIndex =
                    measurementSystemIndex;
            }

            measurementSystemIndex++;
        }
    }

    private void setLanguageDisplayCulture() {
        CultureInfo
            cultureInfo =
                Thread.CurrentThread.CurrentUICulture;

        String
            displayName =
                LanguageAndCulture.GetDisplayNameForLanguageAndCulture(
                    cultureInfo);

        // Setting SelectedItem to a name that is not in the list leaves the language selection as
        // it was.
        _languageCombobox.SelectedItem =
            displayName;
    }

    private void fillLanguageCombobox() {
        _languageCombobox.Items.Clear();

        // Keys are sorted by their invariant upper-case form so the order ignores letter case, and
        // cast to Object because AddRange takes an object array.
        _languageCombobox.Items.AddRange(
            LanguageAndCulture.Languages.Keys
                .OrderBy(
                    kvp =>
                        kvp.ToUpperInvariant())
                .Select(
                    s =>
                        (Object)s)
                .ToArray());
    }

    private void updateResetButtonLocation() {
        Control
            parent =
                _resetDialogsButton.Parent;

        // A button not yet placed in a container has nothing to centre against, so it is left
        // where it is.
        if(parent == null) {
            return;
        }

        Size
            parentSize =
                parent.ClientSize;

        // Integer division centres the button horizontally; for example a 301 pixel wide parent
        // and a 100 pixel button give (301 - 100) / 2 = 100.
        Int32
            horizontalResetButtonLocation =
                ( parentSize.Width - _resetDialogsButton.Width ) / 2;

        _resetDialogsButton.Left =
            horizontalResetButtonLocation;
    }

    private void _diagLogDirectoryCombobox_SelectedIndexChanged(
        Object sender,
        EventArgs e) {
        // Only choosing the first, designer-provided item opens the folder browser; item 1 holds
        // the path, and re-selecting it inside this handler raises this event again but returns
        // here.
        if(_diagLogDirectoryCombobox.SelectedIndex != 0) {
            return;
        }

        var
        openFileDialog =
            new FolderBrowserDialog();

        try {
            // On OK the chosen folder is put into item 1, which is created if the box has only its
            // first item.
            if(openFileDialog.ShowDialog(this) ==
                DialogResult.OK) {
                if(_diagLogDirectoryCombobox.Items.Count ==
                    1) {
                    _diagLogDirectoryCombobox.Items.Add(
                        openFileDialog.SelectedPath);
                } else {
                    _diagLogDirectoryCombobox.Items[1] = openFileDialog.SelectedPath;
                }

                _diagLogDirectoryCombobox.SelectedIndex =
                    1;

                return;
            }

            // On cancel the box still moves off item 0, adding an empty item 1 when needed, so
            // item 0 is never left selected and can be chosen again to reopen the dialog.
            if(_diagLogDirectoryCombobox.Items.Count ==
                1) {
                _diagLogDirectoryCombobox.Items.Add(
                    String.Empty);
            }

            _diagLogDirectoryCombobox.SelectedIndex =
                1;
        } finally {
            // The dialog was created just above, so it is never null; the finally block disposes
            // it on every path, including the early return.
            openFileDialog?.Dispose();
        }
    }

    private void _diagLogDirectoryCombobox_TextUpdate(
        Object sender,
        EventArgs e) {
        // Setting SelectedIndex below resets the caret, so its position is saved first and
        // restored at the end to let the user keep typing where they were.
        Int32
            selectionStart =
                _diagLogDirectoryCombobox.SelectionStart;

        // Typed text is mirrored into item 1, created on first edit, and item 1 is selected so the
        // typed path is what applyNewPreferences saves.
        if(_diagLogDirectoryCombobox.Items.Count ==
            1) {
            _diagLogDirectoryCombobox.Items.Add(
                _diagLogDirectoryCombobox.Text);
        } else {
            _diagLogDirectoryCombobox.Items[1] =
                _diagLogDirectoryCombobox.Text;
        }

        _diagLogDirectoryCombobox.SelectedIndex =
            1;

        _diagLogDirectoryCombobox.SelectionStart =
            selectionStart;
    }

    #endregion
}
