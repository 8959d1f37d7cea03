/*
 * Exposes an enum option as a list of names for a combo box, keeping the enum value and its
 * position in List in step. List starts as the enum member names. The ResourceManager constructor
 * replaces it with names from an EnumToResourceString table. That table lets RemoveType filter
 * entries and lets a selection map its display string back to a key. Values can be set by index,
 * by enum value, or by parsed name.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;

using Velbebex.Common;

namespace MelnoZa.Common.Options {
	public class EnumOption<T> : ListOption
		where T : struct, Enum {
		private readonly EnumToResourceString enumStrings;

		/// <summary>
		/// Defaults and values are tracked as positions in List. Replacing List after they are set
		/// can leave these indexes pointing at different entries.
		/// </summary>
		private int defaultValueIndex;
		private object value;
		private int valueIndex;

		public EnumOption(string name, ResourceManager rm)
			: this(name) {
			this.enumStrings = EnumToResourceString.AutoGenerate(typeof (T));
			this.List = this.enumStrings.GetNames();
		}

		public EnumOption(string name, T defaultValue)
			: this(name) {
			this.DefaultValue = defaultValue;
			// The default is copied through both setters, so value and valueIndex start out
			// matching it.
			this.Value = this.DefaultValue;
		}

		static EnumOption() {
			if (typeof (T).IsEnum == false) {
				throw new ArgumentException(Properties.Resources.MessagePart_MultipleGeneratorsError);
			}
		}

		private EnumOption(string name)
			: base(name) {
			this.List = Enum.GetNames(typeof (T));
		}

		public override object DefaultValue {
			get { return (Enum.Parse<T>(List[defaultValueIndex])); }
			set {
				if (value is int) {
					int idx = (int) value;
					base.DefaultValue = idx;
					return;
				}

				if (value is T) {
					T d = (T) value;
					this.defaultValueIndex = this.GetIndex(d);
					return;
				}

				string sstring = value as string;
				if (sstring != null) {
					try {
						this.defaultValueIndex = this.GetIndex(Enum.Parse<T>(sstring));
					}
					catch (Exception e) {
						Tracer.WriteException(e, true);
						throw (new ArgumentException(
								Properties.Resources.MessagePart_ParameterStringCouldNotParse, "value"));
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
				if (value is int) {
					int idx = (int) value;
					this.valueIndex = idx;
					this.value = List[idx];
					return;
				}

				if (value is T) {
					T d = (T) value;
					// Numbers that are not named members, such as (T)99 when no member has the
					// value 99, are rejected before any state changes.
					if (Enum.IsDefined(typeof (T), value) == false) {
						string message = "(TypeValueNotDefined) '" + value + "'" + Properties.Resources.MessagePart_In +
										 typeof (T).Name + "'";
						throw new ArgumentOutOfRangeException(message, message);
					}
					this.value = d;
					this.valueIndex = this.GetIndex(d);
					UpdateControl();
					return;
				}

				string sstring = value as string;
				if (sstring != null) {
					try {
						T d = Enum.Parse<T>(sstring);
						this.valueIndex = this.GetIndex(d);
						this.value = d;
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

		public void RemoveType(string name) {
			// Does nothing unless the resource table exists. Each call rebuilds the list from the
			// full set of resource names, so earlier removals are not carried over.
			string[] sourceNames = this.enumStrings?.GetNames();
			List<string> nList = new List<string>();
			if (sourceNames != null) {
				for (int src = 0; src < sourceNames.Length; src += 1) {
					string s = sourceNames[src];
					if (s != name) {
						nList.Add(s);
					}
				}
				this.List = nList.ToArray();
			}
		}

		protected override void OnEnabledChanged() {
			Control control = this.Control;
			if (control != null) {
				control.Enabled = this.Enabled;
			}
			base.OnEnabledChanged();
		}

		protected override void ControlSelectedIndexChanged(object sender, EventArgs e) {
			ComboBox comboBox = this.Control as ComboBox;
			if (comboBox != null) {
				// The event is ignored when the box already shows the stored index, so no change
				// is traced.
				if (this.valueIndex == comboBox.SelectedIndex) {
					return;
				}

				TraceValueChangedByUI(this.List[this.valueIndex], this.List[comboBox.SelectedIndex]);
				this.valueIndex = comboBox.SelectedIndex;
				// With a resource table, the display string is mapped back through FindKey.
				// Otherwise the list entry is itself an enum name and is parsed directly.
				this.value = (this.enumStrings == null
					? (object) Enum.Parse<T>(this.List[this.valueIndex])
					: this.enumStrings.FindKey(this.List[this.valueIndex]));
			}
		}

		/// <summary>
		/// Scans List in order and returns the first entry that equals the value's enum name, or
		/// its resource string when a table exists. Returns -1 when nothing matches.
		/// </summary>
		private int GetIndex(T value) {
			for (int i = 0; i < this.List.Length; i += 1) {
				if (this.List[i] == value.ToString()) {
					return (i);
				}

				if (this.enumStrings != null) {
					if (this.List[i] == this.enumStrings.GetResource((Enum) (object) value)) {
						return (i);
					}
				}
			}

			return (-1);
		}
	}
}
