using System.Windows.Forms;
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.SimpleVibrationReport
{
    /// <summary>
    /// Represents pairing the text placed on the report along with its associated color
    /// </summary>
    public class TextColorPair
    {
        /// <summary>
        /// Text stays null and Color stays empty until assigned; neither has a default.
        /// </summary>
        private string mText;
        private Color mColor;

        /// <summary>
        /// Text value
        /// </summary>
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        /// <summary>
        /// Color represented in label
        /// </summary>
        public Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }
}
