/*
 * Dialog that adds a new custom vibration or edits an existing one through the
 * VibrationController. The constructor fills the source combo box with a fixed-frequency entry
 * followed by the calculable vibrations, minus the edited one and the given dependents. It then
 * wires OK to the add or the edit handler, depending on whether an existing vibration was passed.
 * Choosing the first entry enables the frequency field. Typing a display name regenerates the
 * short tag from the leading letters of its words.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Gui;

public class CustomVibrationForm : Form
{
    private readonly VibrationController vibrationController;
    /// <summary>
    /// Null when the dialog adds a new vibration; otherwise the vibration being edited, whose
    /// IndexPosition the edit handler reuses.
    /// </summary>
    private readonly CustomVibration oldCustomVibration;
    private IContainer components;
    private NumericUpDown upDownCorrectionFactor;
    private Label correctionFactorLabel;
    private ComboBox vibrationComboBox;
    private NumericUpDown upDownFrequency;
    private Label frequencyLabel;
    private Label sourceLabel;
    private Label displayNameLabel;
    private TextBox displayNameTextBox;
    private Label label2;
    private TextBox tagTextBox;
    private Button okButton;
    private Button cancelButton;

    public CustomVibrationForm(VibrationController vibrationController, CustomVibration oldCustomVibration, List<CustomVibration> dependentCustomVibrations)
    {
        InitializeComponent();
        ApplyLocalizedTexts();
        Icon = AppResources.GetIcon("FunctionGenerator.ico");
        this.vibrationController = vibrationController;
        this.oldCustomVibration = oldCustomVibration;
        FillVibrationComboBox(dependentCustomVibrations);
        // Index 0 is the fixed-frequency entry, so a new vibration starts with the frequency field
        // active.
        vibrationComboBox.SelectedIndex = 0;
        if (oldCustomVibration == null)
        {
            Text = Properties.Resources.CustomVibrationForm_AddCustomVibration;
            okButton.Click += AddButton_Click;
            // Setting the name fires TextChanged, so the tag box is filled from this default name.
            displayNameTextBox.Text = Properties.Resources.CustomVibrationForm_CustomVibration;
            return;
        }
        Text = Properties.Resources.CustomVibrationForm_EditCustomVibration;
        okButton.Click += EditButton_Click;
        if (oldCustomVibration.BaseVibration != null)
        {
            vibrationComboBox.SelectedValue = oldCustomVibration.BaseVibration;
        }
        else
        {
            // The NumericUpDown throws if the stored value lies outside its Minimum–Maximum range
            // (0 to 432 here).
            upDownFrequency.Value = (decimal)oldCustomVibration.FixedFrequency;
        }
        upDownCorrectionFactor.Value = (decimal)oldCustomVibration.CorrectionFactor;
        // Order matters: assigning the name regenerates the tag, so the stored tag must be written
        // afterwards or it would be overwritten.
        displayNameTextBox.Text = oldCustomVibration.DisplayName;
        tagTextBox.Text = oldCustomVibration.Tag;
    }

    /// <summary>
    /// Collects the upper-cased character after each space, stopping at two. The leading space
    /// makes the first word count, and the loop stops one short of the end so text[i + 1] stays in
    /// range. Example: "rear axle hum" gives "RA"; "wheel" gives "W"; an empty string gives "".
    /// </summary>
    private static string CreateTag(string text)
    {
        StringBuilder stringBuilder = new StringBuilder();
        text = " " + text;
        int num = text.Length - 1;
        for (int i = 0; i < num; i++)
        {
            if (text[i] != ' ')
            {
                continue;
            }
            char c = text[i + 1];
            if (c == ' ')
            {
                continue;
            }
            stringBuilder.Append(char.ToUpper(c, CultureInfo.CurrentCulture));
            if (stringBuilder.Length >= 2)
            {
                break;
            }
        }
        return stringBuilder.ToString();
    }

    private void FillVibrationComboBox(IEnumerable<CustomVibration> dependentCustomVibrations)
    {
        List<VibrationComboBoxItem> items = new List<VibrationComboBoxItem>
        {
            new VibrationComboBoxItem(Properties.Resources.FunctionGeneratorForm_VibrationComboBox_Fixed_Frequency, null)
        };
        // Remove on a missing item is a no-op, so absent dependents are simply skipped.
        List<Vibration> list = vibrationController.AllVibrations().Where((Vibration x) => x.CanCalculate).ToList();
        if (oldCustomVibration != null)
        {
            list.Remove(oldCustomVibration);
        }
        foreach (CustomVibration item in dependentCustomVibrations)
        {
            list.Remove(item);
        }
        // Items are labelled by each vibration's Tag, after the fixed-frequency entry whose value
        // is null.
        items.AddRange(list.Select((Vibration x) => new VibrationComboBoxItem(x.Tag, x)));
        vibrationComboBox.DisplayMember = "DisplayName";
        vibrationComboBox.ValueMember = "Value";
        vibrationComboBox.DataSource = new BindingSource(items, "");
    }

    private void AddButton_Click(object sender, EventArgs e)
    {
        // A null value means the fixed-frequency entry. Only then is the frequency passed;
        // otherwise 0.0 is sent.
        Vibration val = (Vibration)vibrationComboBox.SelectedValue;
        vibrationController.AddCustomVibration(val, (double)upDownCorrectionFactor.Value, displayNameTextBox.Text, tagTextBox.Text, (val == null) ? ((double)upDownFrequency.Value) : 0.0, 0);
        Close();
    }

    private void EditButton_Click(object sender, EventArgs e)
    {
        if (oldCustomVibration != null)
        {
            // Uses the frequency field's Enabled state rather than a null check; the two agree
            // because the field is enabled only for index 0.
            vibrationController.ReplaceCustomVibration((Vibration)vibrationComboBox.SelectedValue, (double)upDownCorrectionFactor.Value, displayNameTextBox.Text, tagTextBox.Text, oldCustomVibration.IndexPosition, upDownFrequency.Enabled ? ((double)upDownFrequency.Value) : 0.0);
        }
        Close();
    }

    private void VibrationComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 0 is always the fixed-frequency entry added first in FillVibrationComboBox.
        upDownFrequency.Enabled = vibrationComboBox.SelectedIndex == 0;
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void DisplayNameTextBox_TextChanged(object sender, EventArgs e)
    {
        string text = CreateTag(displayNameTextBox.Text);
        tagTextBox.Text = text;
    }

    private void ApplyLocalizedTexts()
    {
        okButton.Text = Properties.Resources.CustomVibrationForm_OK;
        sourceLabel.Text = Properties.Resources.CustomVibrationForm_Source;
        displayNameLabel.Text = Properties.Resources.CustomVibrationForm_DisplayName;
        correctionFactorLabel.Text = Properties.Resources.CustomVibrationForm_CorrectionFactor;
        label2.Text = Properties.Resources.CustomVibrationForm_ShortName;
        cancelButton.Text = Properties.Resources.CustomVibrationForm_Cancel;
        frequencyLabel.Text = Properties.Resources.CustomVibrationForm_Frequency;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout code. The texts set here are assigned again by ApplyLocalizedTexts, and the
    /// tag box is limited to three characters, which CreateTag's two-letter output fits.
    /// </summary>
    private void InitializeComponent()
    {
        upDownCorrectionFactor = new NumericUpDown();
        correctionFactorLabel = new Label();
        vibrationComboBox = new ComboBox();
        frequencyLabel = new Label();
        upDownFrequency = new NumericUpDown();
        sourceLabel = new Label();
        displayNameLabel = new Label();
        displayNameTextBox = new TextBox();
        label2 = new Label();
        tagTextBox = new TextBox();
        okButton = new Button();
        cancelButton = new Button();
        ((ISupportInitialize)upDownCorrectionFactor).BeginInit();
        ((ISupportInitialize)upDownFrequency).BeginInit();
        SuspendLayout();
        upDownCorrectionFactor.DecimalPlaces = 3;
        upDownCorrectionFactor.Location = new Point(429, 172);
        upDownCorrectionFactor.Margin = new Padding(4, 4, 4, 4);
        upDownCorrectionFactor.Name = "upDownCorrectionFactor";
        upDownCorrectionFactor.Size = new Size(168, 32);
        upDownCorrectionFactor.TabIndex = 2;
        upDownCorrectionFactor.Value = new decimal(new int[4] { 10, 0, 0, 65536 });
        correctionFactorLabel.AutoSize = true;
        correctionFactorLabel.Location = new Point(186, 45);
        correctionFactorLabel.Margin = new Padding(4, 0, 4, 0);
        correctionFactorLabel.Name = "correctionFactorLabel";
        correctionFactorLabel.Size = new Size(154, 41);
        correctionFactorLabel.TabIndex = 1;
        correctionFactorLabel.Text = Properties.Resources.CustomVibrationForm_CorrectionFactor;
        vibrationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        vibrationComboBox.FormattingEnabled = true;
        vibrationComboBox.Items.AddRange(new object[4]
        {
            Properties.Resources.CustomVibrationForm_VibratioComboBox_FixedFrequency,
            Properties.Resources.CustomVibrationForm_VibratioComboBox_DimmerOrder,
            Properties.Resources.CustomVibrationForm_VibratioComboBox_RotationalOrder,
            Properties.Resources.CustomVibrationForm_VibratioComboBox_Frequency_HZ
        });
        vibrationComboBox.Location = new Point(27, 172);
        vibrationComboBox.Margin = new Padding(4, 4, 4, 4);
        vibrationComboBox.Name = "vibrationComboBox";
        vibrationComboBox.Size = new Size(168, 85);
        vibrationComboBox.TabIndex = 0;
        vibrationComboBox.SelectedIndexChanged += VibrationComboBox_SelectedIndexChanged;
        frequencyLabel.AutoSize = true;
        frequencyLabel.Location = new Point(430, 45);
        frequencyLabel.Margin = new Padding(4, 0, 4, 0);
        frequencyLabel.Name = "frequencyLabel";
        frequencyLabel.Size = new Size(268, 41);
        frequencyLabel.TabIndex = 53;
        frequencyLabel.Text = Properties.Resources.CustomVibrationForm_Frequency;
        upDownFrequency.DecimalPlaces = 2;
        upDownFrequency.Location = new Point(431, 14);
        upDownFrequency.Margin = new Padding(4, 4, 4, 4);
        upDownFrequency.Maximum = new decimal(new int[4] { 432, 0, 0, 0 });
        upDownFrequency.Name = "upDownFrequency";
        upDownFrequency.Size = new Size(168, 32);
        upDownFrequency.TabIndex = 54;
        upDownFrequency.Value = new decimal(new int[4] { 17, 0, 0, 0 });
        sourceLabel.AutoSize = true;
        sourceLabel.Location = new Point(41, 45);
        sourceLabel.Margin = new Padding(4, 0, 4, 0);
        sourceLabel.Name = "sourceLabel";
        sourceLabel.Size = new Size(31, 41);
        sourceLabel.TabIndex = 41;
        sourceLabel.Text = "...";
        displayNameLabel.AutoSize = true;
        displayNameLabel.Location = new Point(41, 312);
        displayNameLabel.Margin = new Padding(4, 0, 4, 0);
        displayNameLabel.Name = "displayNameLabel";
        displayNameLabel.Size = new Size(223, 41);
        displayNameLabel.TabIndex = 22;
        displayNameLabel.Text = Properties.Resources.CustomVibrationForm_DisplayName;
        displayNameTextBox.Location = new Point(27, 318);
        displayNameTextBox.Margin = new Padding(4, 4, 4, 4);
        displayNameTextBox.Name = "displayNameTextBox";
        displayNameTextBox.Size = new Size(168, 32);
        displayNameTextBox.TabIndex = 193;
        displayNameTextBox.TextChanged += DisplayNameTextBox_TextChanged;
        label2.AutoSize = true;
        label2.Location = new Point(186, 253);
        label2.Margin = new Padding(4, 0, 4, 0);
        label2.Name = "tagLabel";
        label2.Size = new Size(433, 41);
        label2.TabIndex = 46;
        label2.Text = Properties.Resources.CustomVibrationForm_ShortName;
        tagTextBox.Location = new Point(429, 318);
        tagTextBox.Margin = new Padding(4, 4, 4, 4);
        tagTextBox.MaxLength = 3;
        tagTextBox.Name = "tagTextBox";
        tagTextBox.Size = new Size(267, 32);
        tagTextBox.TabIndex = 27;
        okButton.Location = new Point(434, 272);
        okButton.Margin = new Padding(4, 4, 4, 4);
        okButton.Name = "okButton";
        okButton.Size = new Size(17, 153);
        okButton.TabIndex = 158;
        okButton.Text = Properties.Resources.CustomVibrationForm_Add;
        okButton.UseVisualStyleBackColor = true;
        cancelButton.Location = new Point(57, 272);
        cancelButton.Margin = new Padding(4, 4, 4, 4);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(17, 153);
        cancelButton.TabIndex = 32;
        cancelButton.Text = Properties.Resources.CustomVibrationForm_Cancel;
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += CancelButton_Click;
        AutoScaleDimensions = new SizeF(11f, 9f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(435, 436);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(frequencyLabel);
        Controls.Add(tagTextBox);
        Controls.Add(upDownFrequency);
        Controls.Add(label2);
        Controls.Add(displayNameTextBox);
        Controls.Add(displayNameLabel);
        Controls.Add(sourceLabel);
        Controls.Add(vibrationComboBox);
        Controls.Add(correctionFactorLabel);
        Controls.Add(upDownCorrectionFactor);
        FormBorderStyle = FormBorderStyle.FixedSingle;
        Margin = new Padding(4, 4, 4, 4);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "CustomVibrationForm";
        StartPosition = FormStartPosition.Manual;
        ((ISupportInitialize)upDownCorrectionFactor).EndInit();
        ((ISupportInitialize)upDownFrequency).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
