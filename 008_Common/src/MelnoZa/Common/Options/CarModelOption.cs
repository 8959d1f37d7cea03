/*
 * Holds a vehicle model selection tied to a CarMakeOption: it listens to that option's Changed
 * event and copies its Make into a local make field, against which model names are resolved.
 * Assigning a Model adopts the model's own Make, while assigning a name looks it up among the
 * current make's models and adds it if absent. A VehicleModelComboBox built by CreateControl shows
 * the model, and selections in it are written straight back into the model field. Dispose releases
 * the combo box.
 */
namespace MelnoZa.Common.Options
{
    using Velbebex.Common;
    using static Velbebex.Common.VehicleLibrary;

    using System;

    public class CarModelOption : Option, IDisposable
    {
        /// <summary>
        /// Stored once so that subscribing and unsubscribing use the same delegate instance.
        /// </summary>
        readonly EventHandler makeChangedHandler;

        public CarModelOption(CarMakeOption carMakeOption)
            : base("VelbebexCarModel")
        {
            this.makeChangedHandler = this.MakeChanged;
            // The make is not read here; it stays null until the make option raises Changed or a
            // Model is assigned.
            this.CarMakeOption = carMakeOption;
        }

        public CarMakeOption CarMakeOption
        {
            set
            {
                // Reassigning the same instance does nothing, avoiding a double subscription;
                // otherwise the old option is unhooked first so only one make option drives this
                // model.
                if (this.carMakeOption != value)
                {
                    if (this.carMakeOption != null)
                        this.carMakeOption.Changed -= this.makeChangedHandler;
                    this.carMakeOption = value;
                    if (this.carMakeOption != null)
                        this.carMakeOption.Changed += this.makeChangedHandler;
                }
            }
        }

        public override object DefaultValue
        {
            get { return this.defaultValue; }
            set { this.defaultValue = value; }
        }

        public override object? Value
        {
            get
            {
                return this.model;
            }
            set
            {
                if (value is string modelName)
                {
                    // A name can only be resolved against a make, so without one the assignment
                    // throws.
                    if (this.make == null)
                        throw new ArgumentException("SettingModelNameWithoutMakeSet");
                    this.model = this.make.Models.FindExact(modelName);
                    // A name missing from the make's models is added, so assigning "X" twice finds
                    // on the second call the model created by the first.
                    this.model ??= this.make.Models.Add(modelName);
                }
                else
                {
                    // Any other non-string type throws InvalidCastException here; null clears the
                    // model and leaves make as it was.
                    this.model = (Model)value!;
                    if (this.model != null)
                        this.make = this.model.Make;
                }
                // Raised on every accepted assignment, including one that repeats the current
                // value.
                this.OnChanged();
            }
        }

        #region Control Stuff
        public override System.Windows.Forms.Control CreateControl()
        {
            this.modelCombo = new VehicleModelComboBox();
            // The selection is set before the handler is attached, so it does not run
            // ControlSelectedIndexChanged.
            this.modelCombo.SelectedModel = this.model;
            this.modelCombo.SelectedIndexChanged += this.ControlSelectedIndexChanged;
            return this.modelCombo;
        }

        /// <summary>
        /// Updates the control value to reflect the value of the option
        /// </summary>
        public override void UpdateControl()
        {
            VehicleModelComboBox mcb = this.modelCombo;
            // Before CreateControl there is no combo, so the call quietly returns.
            if (mcb == null)
                return;
            mcb.SelectedModel = this.model;
        }

        public override string ToString()
        {
            if (this.Value != null)
            {
                return "VelbebexCarModel" + " '" + ((Model)this.Value).Name + "'";
            }

            return "NoModelSelected";
        }
        #endregion

        #region IDisposable pattern
        /// <summary>
        /// Disposes of non-managed objects that require deletion in order for GC to operate properly.
        /// IDisposable Pattern.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of non-managed objects that require deletion in order for GC to operate properly.
        /// IDisposable Pattern.
        /// </summary>
        /// <param name="disposing">Allow dispose to be called only once</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call a no-op.
            if (!this.disposed)
            {
                this.disposed = true;
                if (disposing)
                {
                    VehicleModelComboBox mcb = this.modelCombo;
                    if (mcb != null)
                        mcb.Dispose();
                }
            }
        }
        #endregion

        protected override void OnEnabledChanged()
        {
            VehicleModelComboBox mcb = this.modelCombo;
            if (mcb != null) 
                mcb.Enabled = this.Enabled;
            base.OnEnabledChanged();
        }

        #region Local Events
        void MakeChanged(object? sender, EventArgs e)
        {
            // A null make option or a non-Make value sets make to null, after which assigning a
            // model name throws; the current model is left untouched.
            this.make = this.carMakeOption?.Value as Make;
        }

        /// <summary>
        /// Fires when the control's selected index changes
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">Any event arguments</param>
        void ControlSelectedIndexChanged(Object? sender, EventArgs e)
        {
            VehicleModelComboBox mcb = this.modelCombo;
            // The selection bypasses the Value setter, so make is not taken from the selected
            // model here.
            this.model = mcb?.SelectedModel;
        }
        #endregion

        CarMakeOption? carMakeOption;
        VehicleModelComboBox? modelCombo;
        Make? make;
        Model? model;
        /// <summary>
        /// Stored as given, with no type check.
        /// </summary>
        object? defaultValue;
        // Used by DIspose pattern
        private bool disposed;
    }

}
