using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    /// <summary>
    /// ComboBox item class for storing display text and vibration type mapping.
    /// </summary>
    public class VibrationComboBoxItem
    {
        /// <summary>
        /// Stores both arguments as given, with no checks, so a null or empty displayText is kept
        /// unchanged.
        /// </summary>
        public VibrationComboBoxItem(string displayText, Vibration vibration)
        {
            DisplayText = displayText;
            Vibration = vibration;
        }

        /// <summary>
        /// Text displayed in the ComboBox
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Corresponding Vibration value
        /// </summary>
        public Vibration Vibration { get; set; }
    }
}
