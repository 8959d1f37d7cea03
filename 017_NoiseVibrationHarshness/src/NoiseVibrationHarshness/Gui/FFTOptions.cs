/*
 * Mirrors one settings object's spectrum options in three controls: a window-type list, an FFT
 * size list and a scan-time slider. SetAdvancedOptions stores the options object that the handlers
 * write to. ResetFilterValues loads values into the controls, and any change event this raises
 * copies the control's value back into the stored options. Until SetAdvancedOptions has been
 * called, the handlers return without storing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Automotive.DSP.Spectrum;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Gui
{
    public partial class FftOptions : UserControl
    {
        private Settings.AdvancedOptions advancedOptions = null;
        private VibrationAnalyser vibrationAnalyser;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public VibrationAnalyser VibrationAnalyser
        {
            get { return vibrationAnalyser; }
            set { vibrationAnalyser = value; }
        }

        Settings.VibrationSettings vibrationSettings = null;

        internal Settings.VibrationSettings VibrationSettings
        {
            get { return vibrationSettings; }
            set { vibrationSettings = value; }
        }

        public FftOptions()
        {
            InitializeComponent();
            // The items are the boxed enum values themselves, so SelectedWindow can cast
            // SelectedItem straight back to WindowType.
            this.cmbWindow.Items.AddRange(Enum.GetValues<WindowType>().Cast<object>().ToArray());
            InternalInitializeComponent();
        }

        private WindowType SelectedWindow
        {
            get { return (WindowType)cmbWindow.SelectedItem; }
            set { cmbWindow.SelectedItem = value; }
        }

        /// <summary>
        /// Sets the AdvancedOptions values
        /// </summary>
        public void SetAdvancedOptions(Settings.VibrationSettings settings)
        {
            this.advancedOptions = settings.AdvancedOptions;
            this.VibrationSettings = settings;
        }

        public void ResetFilterValues(Settings.AdvancedOptions advancedOptions)
        {
            this.SetAdvancedOptionValue(advancedOptions);
        }

        private void PopulateFFTCount(Settings.AdvancedOptions advancedOptions)
        {
            this.cmbFFTCount.Items.Clear();
            // Twelve sizes, each double the last: 256 << 0 = 256 up to 256 << 11 = 524288.
            for (int i = 0; i < 12; i++)
                this.cmbFFTCount.Items.Add(256 << i);
            // The items are boxed ints, so the stored count is cast to int to match one of them by
            // value.
            this.cmbFFTCount.SelectedItem = (int)advancedOptions.FftCount;
        }

        private void SetAdvancedOptionValue(Settings.AdvancedOptions advancedOptions)
        {
            // The size list is rebuilt first, then the window and slider are set; each of these
            // steps can fire its handler.
            this.PopulateFFTCount(advancedOptions);
            this.SelectedWindow = advancedOptions.Window;
            // The designer sets the slider's range to 0 through 4, and TrackBar rejects an index
            // outside that range.
            this.trackScanTime.Value = (int)advancedOptions.ScanTimeIndex;
        }

        private void cmbWindow_SelectedIndexChanged(object sender, EventArgs e)
        {
            Tracer.WriteInfo("Selected Window: " + SelectedWindow.ToString());
            if (advancedOptions == null) return;
            this.advancedOptions.Window = SelectedWindow;
        }

        private void cmbFFTCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (advancedOptions == null) return;
            this.advancedOptions.FftCount = Convert.ToInt32(this.cmbFFTCount.SelectedItem, CultureInfo.InvariantCulture);
        }

        private void trackScanTime_ValueChanged(object sender, EventArgs e)
        {
            if (advancedOptions == null) return;
            this.advancedOptions.ScanTimeIndex = this.trackScanTime.Value;
        }

        private void InternalInitializeComponent()
        {
            this.lblFFTCount.Text = Properties.Resources.FFTOptions_FFTBinCount;
            this.lblWindow.Text = Properties.Resources.FFTOptions_Windowing;
            this.groupSpectrum.Text = Properties.Resources.FFTOptions_SpecturmOptions;
            this.lblFasterResponse.Text = Properties.Resources.FFTOptions_MoreResponsive;
            this.lblHigherAccuracy.Text = Properties.Resources.FFTOptions_MoreAccurate;
        }
    }
}
