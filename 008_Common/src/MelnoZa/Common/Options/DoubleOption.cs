using System;
using System.Globalization;
using System.Windows.Forms;
using BrivaVik.Ranges;

using Velbebex.Common;

namespace MelnoZa.Common.Options {
	public class DoubleOption : Option {
		private double value;
		private double defaultValue;

		/// <summary>
		/// The limits are applied only to text typed into the box. Values assigned through Value or
		/// DefaultValue are stored without this check.
		/// </summary>
		private readonly BrivaVik.Ranges.RangeD limits;

		public DoubleOption(string name)
			: this(name, 0) {
		}
		/// <summary>
		/// Without explicit bounds, the limits span the whole finite double range, so every finite
		/// entry passes the range check.
		/// </summary>
		public DoubleOption(string name, double defaultValue)
			: this(name, defaultValue, double.MinValue, double.MaxValue) {
		}

		public DoubleOption(string name, double defaultValue, double min, double max)
			: this(name, defaultValue, new BrivaVik.Ranges.RangeD(min, max)) {
		}

		public DoubleOption(string name, double defaultValue, RangeD limits)
			: base(name) {
			this.value = this.defaultValue = defaultValue;
			this.limits = limits;
		}

		public override object DefaultValue {
			get { return (this.defaultValue); }
			set {
				if (value is double) {
					this.defaultValue = (double) value;
					return;
				}

				string sstring = value as string;
				if (sstring != null) {
					try {
						this.defaultValue = double.Parse(sstring, CultureInfo.InvariantCulture);
					}
					catch (Exception e) {
						Tracer.WriteException(e, true);
						throw (new ArgumentException(Properties.Resources.MessagePart_ParameterStringCouldNotParse,
															  "value"));
					}
					return;
				}

				throw (new ArgumentException(Properties.Resources.MessagePart_ParameterDoesnNotSupportTypeColon +
													  (value is null ? null : value.GetType().Name), "value"));
			}
		}

		public override object Value {
			get { return (this.value); }
			set {
				bool changed;

				if (value is double) {
					double d = (double) value;
					this.value = d;
					changed = true;
				}
				else {
					string sstring = value as string;
					if (sstring != null) {
						try {
							this.value = double.Parse(sstring, CultureInfo.InvariantCulture);
							changed = true;
						}
						catch (Exception e) {
							Tracer.WriteException(e, true);
							throw (new ArgumentException(
									Properties.Resources.MessagePart_ParameterStringCouldNotParse, "value"));
						}
					}
					else {
						try {
							this.value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
							changed = true;
						}
						catch (Exception e) {
							Tracer.WriteException(e, true);
							throw (new ArgumentException(
									Properties.Resources.MessagePart_ParameterDoesnNotSupportTypeColon +
										(value is null ? null : value.GetType().Name),
									"value"));
						}
					}
				}

				if (!changed) return;

				// The refresh waits until CreateControl has made the box, because UpdateControl
				// throws while Control is null.
				if (Control != null) {
					this.UpdateControl();
				}
			}
		}

		protected RangeD Limits {
			get { return (this.limits); }
		}

		protected TextBox Control { get; set; }

		/// <summary>
		/// The box is filled before the LostFocus handler is attached. That handler is the only
		/// path by which typed text reaches the stored value.
		/// </summary>
		public override Control CreateControl() {
			Control = new TextBox();
			this.UpdateControl();
			((Control) Control).LostFocus += new EventHandler(this.ControlLostFocus);
			return Control;
		}

		public override void UpdateControl() {
			if (this.Control == null) {
				throw (new ArgumentNullException(Properties.Resources.MessagePart_ControlOfOptionNotYetCreated));
			}

			((Control) this.Control).Text = this.value.ToString(CultureInfo.CurrentCulture);
		}

		protected override void OnEnabledChanged() {
			TextBox control = this.Control;
			if (control != null) {
				((Control) control).Enabled = this.Enabled;
			}
			base.OnEnabledChanged();
		}

		protected virtual void ControlLostFocus(object sender, EventArgs e) {
			string text = ((Control) this.Control).Text;
			double newValue;
			// The text is parsed with the current culture, the same culture UpdateControl writes
			// with, so a displayed value reads back unchanged. Text that cannot be parsed leaves
			// the stored value as it was.
			if (double.TryParse(text, out newValue)) {
				if (this.value != newValue) {
					if (this.Limits.Excludes(newValue)) {
						System.Text.StringBuilder s = new System.Text.StringBuilder();
						s.Append(Properties.Resources.MessagePart_ValueNotWithingRange);
						s.Append(" ");
						s.Append(this.Limits);
						s.Append(" ");
						s.Append(Properties.Resources.MessagePart_TheValue);
						s.Append(" ");
						s.Append(newValue);
						// An out-of-range entry is clamped to the nearest bound. For example, with
						// limits 0 to 10, an entry of 15 stores 10 and an entry of -3 stores 0.
						// The message built above still reports the number as typed.
						if (this.limits.High < newValue) {
							newValue = this.limits.High;
						}
						else if (newValue < this.limits.Low) {
							newValue = this.limits.Low;
						}
						MessageBox.Show(s.ToString(), this.Name);
					}
					this.TraceValueChangedByUI(this.value.ToString(CultureInfo.InvariantCulture),
											   newValue.ToString(CultureInfo.InvariantCulture));
					this.value = newValue;
				}
			}
			else {
				string[] msg = new string[] {
					Properties.Resources.MessagePart_CouldNotParse,
					"'",
					((Control) this.Control).Text,
					"' ",
					Properties.Resources.MessagePart_SettingToPrevious
				};
				MessageBox.Show(string.Concat(msg), this.Name);
			}
			// The box is redrawn in every case, so it shows the stored value, whether that value
			// was accepted, clamped or kept.
			this.UpdateControl();
		}
	}
}
