/*
 * Acts as a borderless floating tooltip for a vibration. It shows a heading, an information line
 * and, in some cases, a link that opens help for that vibration. Both Show overloads hide the
 * form, fill the labels, then move, show and focus it through SetLocationOfForm. UpdateMagnitude
 * refreshes the text only while the same entry is still displayed, and losing activation hides the
 * form.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.Vibrations;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph
{
    public partial class VibrationCustomToolTip : Form
    {
        private Control _Parent;
        private Vibration _Vibration;

        public VibrationCustomToolTip()
        {
            InitializeComponent();

            Text = Properties.Resources.VibrationCustomToolTip_Title;
            linkLabel_More.Text = Properties.Resources.VibrationCustomToolTip_Show_Click_for_more_information;

            linkLabel_More.Click += new EventHandler(LinkLabel_More_Click);
            Deactivate += new EventHandler(VibrationCustomToolTip_Deactivate);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]   
        private Vibration Vibration
        {
            get { return _Vibration; }
            set { _Vibration = value; }
        }

        public void Show(Vibration vibration, Control parent, Point point,bool autoOffset=true)
        {
            Hide();

            Vibration = vibration;
            label_Heading.Text = vibration.ToolTipHeader;
            label_InformationLine.Text = vibration.ToolTipText;
            linkLabel_More.Visible = vibration is not CustomVibration;
            _Parent = parent;

            if (autoOffset)
            {
                // The point moves 7 px left and up by a fifth of the form's height. For example,
                // with a height of 100, (50, 80) becomes (43, 60).
                point.Offset(-7, -1 * (Height / 5));
            }

            SetLocationOfForm(point);
        }

        /// <summary>
        /// The heading falls back to SmallCaption when TooltipHeader is null. The form is shifted
        /// left by a fifth of its width, and the help link is always hidden here.
        /// </summary>
        public void Show(Point point, BarGraphData<Vibration> barGraphDataVibration, string value)
        {
            Hide();

            Vibration = barGraphDataVibration.Tag;
            label_Heading.Text = barGraphDataVibration.TooltipHeader ?? barGraphDataVibration.SmallCaption;
            SetLocationOfForm(new Point(point.X - Width / 5, point.Y));

            linkLabel_More.Visible = false;

            UpdateText(barGraphDataVibration.Notes, value);
        }

        /// <summary>
        /// Every check must pass before the text changes: a tag is set, a vibration is shown, the
        /// heading matches and the tags match. Updates for any other bar are ignored.
        /// </summary>
        public void UpdateMagnitude(BarGraphData<Vibration> barGraphData, string magnitudeValue)
        {
            if (barGraphData.Tag != null)
            {
                if (Vibration != null)
                {
                    if ((barGraphData.TooltipHeader ?? barGraphData.SmallCaption) == label_Heading.Text )
                    {
                        if (barGraphData.Tag.Tag == Vibration.Tag)
                        {
                            UpdateText(barGraphData.Notes, magnitudeValue);
                        }
                    }
                }
            }
        }

        private void VibrationCustomToolTip_Deactivate(object sender, EventArgs e)
        {
            // Fires when focus moves elsewhere, so the tooltip closes as soon as the user clicks
            // away.
            if (Visible)
            {
                Hide();
            }
        }

        private void LinkLabel_More_Click(object sender, EventArgs e)
        {
            InformationDisplayController.LoadHelpFileForGivenVibration(_Parent, Vibration);
        }

        private void UpdateText(string notes, string value)
        {
            // Blank notes leave only the value. Otherwise two line breaks separate them, so "1.2"
            // with notes "abc" shows 1.2, an empty line, then abc.
            string notesToAdd = (string.IsNullOrWhiteSpace(notes)) ? "" : Environment.NewLine+Environment.NewLine +notes;
            label_InformationLine.Text = value + notesToAdd;
        }

        private void SetLocationOfForm(Point point)
        {
            Location = point;
            Show();
            // Focus is taken after Show so that a later loss of focus raises Deactivate and hides
            // the tooltip.
            Focus();
        }
    }
}
