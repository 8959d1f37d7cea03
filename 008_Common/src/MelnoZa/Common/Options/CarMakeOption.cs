namespace MelnoZa.Common.Options
{
    using Velbebex.Common;
    using static Velbebex.Common.VehicleLibrary;
    using System;

    /// <summary>
    /// Holds the selected Make. Null means no make is selected.
    /// </summary>
    public class CarMakeOption : Option, IDisposable
    {
        public CarMakeOption()
            : base("CarMake")
        {
            // The combo is created eagerly because UpdateControl and OnEnabledChanged use
            // makeCombo without a null check.
            this.CreateControl();
        }

        public CarMakeOption(Make make)
            : this()
        {
            this.Value = make;
        }

        public override object DefaultValue
        {
            // This option has no default. Assigning one throws NotSupportedException.
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        public override object? Value
        {
            get
            {
                return this.make;
            }
            set
            {
                // A name is matched exactly against the known makes. If there is no match, a new
                // Make is created under that name.
                if (value is string makeName)
                {
                    this.make = VehicleMakes.FindExact(makeName);
                    this.make ??= Makes.Create(makeName);
                }
                else
                {
                    // Any value that is neither a string nor a Make becomes null, which clears the
                    // selection.
                    this.make = value as Make;
                }
                // This is raised on every assignment, even when the make is the same as before.
                this.OnChanged();
            }
        }

        #region Control Stuff
        public override System.Windows.Forms.Control CreateControl()
        {
            this.makeCombo = new VehicleMakeComboBox();
            // The handler is attached before the initial selection, so it may run here. It records
            // a change only when the combo and the cached make differ.
            this.makeCombo.SelectedIndexChanged += this.ControlSelectedIndexChanged;
            this.makeCombo.SelectedMake = this.make;
            return this.makeCombo;
        }

        /// <summary>
        /// Updates the control value to reflect the value of the option
        /// </summary>
        public override void UpdateControl()
        {
            this.makeCombo.SelectedMake = this.make;
        }

        public override string ToString()
        {
            if (this.Value != null)
            {
                return "Make as '" + ((Make)this.Value).Name + "'";
            }

            return "No make selected";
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
            if (!this.disposed)
            {
                // The flag is set first, so repeated calls dispose the combo only once.
                this.disposed = true;
                if (disposing)
                {
                    VehicleMakeComboBox mcb = this.makeCombo;
                    if (mcb != null)
                        mcb.Dispose();
                }
            }
        }
        #endregion

        protected override void OnEnabledChanged()
        {
            this.makeCombo.Enabled = this.Enabled;
            base.OnEnabledChanged();
        }

        #region Local Events
        /// <summary>
        /// Fires when the control's selected index changes
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">Any event arguments</param>
        protected void ControlSelectedIndexChanged(Object sender, EventArgs e)
        {
            // Update the value if required
            if (this.make != this.makeCombo.SelectedMake)
            {
                this.TraceValueChangedByUI(this.make,
                    this.makeCombo.SelectedMake);
                this.make = this.makeCombo.SelectedMake;
            }
        }
        #endregion

        VehicleMakeComboBox? makeCombo;

        /// <summary>
        /// Current cached value
        /// </summary>
        Make? make;

        // Used by DIspose pattern
        private bool disposed;
    }
}
