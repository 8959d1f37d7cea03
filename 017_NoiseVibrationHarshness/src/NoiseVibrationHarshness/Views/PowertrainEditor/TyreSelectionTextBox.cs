/*
 * Edits a tyre size as text and keeps a matching Tire object, built from the text and the current
 * correction-factor lookup. Each key release and each completed validation checks the text with
 * Tire.Validate, updates IsValid and the attached ErrorProvider, and rebuilds Tyre only when valid
 * text differs from the last committed text. Entering the control commits the current text.
 * Assigning Tyre writes its string form back into the box. A new lookup rebuilds Tyre from the
 * existing text.
 */
using System.ComponentModel;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;
using System;
using System.Windows.Forms;
#nullable enable

namespace NoiseVibrationHarshness.Views.PowertrainEditor
{
    /// <summary>
    /// A text box for tyre size designated.
    /// </summary>
    public class TyreSelectionTextBox : TextBox
    {
        private const string DefaultText = "225/40R18";
        private string? _previousText;
        private TireCorrectionFactorsLookup _tyreCorrectionFactorsLookup;

        private ErrorProvider? _errorProvider;
        private Tire? _tyre;
        private bool _isValid;


        #region Constructors

        public TyreSelectionTextBox() : base()
        {
            // The constructor sets Text but not Tyre, so Tyre stays null until the box is entered
            // or valid text is committed.
            _tyreCorrectionFactorsLookup = new TireCorrectionFactorsLookup(ConstantProvider.itk(0));
            _isValid = ConstantProvider.ith(1) != 0;
            Text = DefaultText;
        }

        #endregion

        #region Events

        public event EventHandler? IsValidChanged;

        public event EventHandler? TyreChanged;

        public event EventHandler? TyreCorrectionFactorsLookupChanged;
        #endregion

        #region Properties

        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TireCorrectionFactorsLookup TyreCorrectionFactorsLookup
        {
            get { return _tyreCorrectionFactorsLookup; }
            set
            {
                // After a change, CreateTyreFromText uses the new lookup. If the lookup is set to
                // null, Tyre becomes null, and a previously non-null Tyre then clears Text.
                if (_tyreCorrectionFactorsLookup != value)
                {
                    _tyreCorrectionFactorsLookup = value;
                    TyreCorrectionFactorsLookupChanged?.Invoke(this, EventArgs.Empty);
                    Tyre = CreateTyreFromText();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ErrorProvider? ErrorProvider
        {
            get { return _errorProvider; }
            set { _errorProvider = value; }
        }

        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Tire? Tyre
        {
            get { return _tyre; }
            set
            {
                // TyreChanged is raised only after Text has been brought in line with the new
                // value.
                if (_tyre != value)
                {
                    _tyre = value;

                    if (value == null)
                    {
                        Text = String.Empty;
                    }
                    else
                    {
                        var text = value.ToString();
                        // Text is not reassigned when it already equals the tyre's string form.
                        if (Text != text)
                        {
                            Text = text;
                        }
                    }
                    TyreChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                // The error text is touched only on a change of state. An empty string clears the
                // error, and false shows the resource message.
                if (_isValid != value)
                {
                    _isValid = value;
                    IsValidChanged?.Invoke(this, EventArgs.Empty);

                    var errorProvider = ErrorProvider;
                    if (errorProvider != null)
                    {
                        errorProvider.SetError(this, value ? String.Empty : Resources.TyreSelectionTextBox_PerformValidate_);
                    }
                }
            }
        }
        #endregion

        #region TextBox

        protected override void OnEnter(EventArgs e)
        {
            // The text present on entry becomes the committed baseline, and Tyre is rebuilt from
            // it.
            RevertText();
            base.OnEnter(e);
        }

        protected override void OnValidated(EventArgs e)
        {
            PerformValidate();
            base.OnValidated(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Validation runs on every key release, so Tyre follows the text as soon as it becomes
            // valid.
            PerformValidate();
            base.OnKeyUp(e);
        }
        #endregion

        private void PerformValidate()
        {
            // Invalid text only flips IsValid and leaves Tyre at its last valid value.
            IsValid = Tire.Validate(Text);

            if (IsValid)
            {
                // Valid text equal to the last committed text does not rebuild Tyre. For example,
                // retyping the same size raises no TyreChanged event.
                if (IsDirty())
                {
                    RevertText();
                }
            }
        }

        private bool IsDirty()
        {
            return (_previousText != Text);
        }

        private void RevertText()
        {
            // The baseline is stored before Tyre is rebuilt, so IsDirty compares later edits
            // against this text.
            _previousText = Text;
            Tyre = CreateTyreFromText();
        }

        private Tire? CreateTyreFromText()
        {
            if (TyreCorrectionFactorsLookup != null)
            {
                return Tire.Create(Text, TyreCorrectionFactorsLookup);
            }
            return null;
        }
    }
}
