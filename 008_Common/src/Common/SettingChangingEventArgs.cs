#nullable disable
using System;

namespace MelnoZa.Common.Settings
{
	/// <summary>
	/// Event args for the <see cref="SettingChanging"/> event.
	/// <see cref="Setting"/> property containing the setting ID is set to an invalid value.
	/// <see cref="OldValue"/>  property contains the old value.
	/// <see cref="NewValue"/>  property contains the requested value.
	/// </summary>
	public class SettingChangingEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the name of the setting.
		/// </summary>
		public Setting Setting { get; }

		/// <summary>
		/// Gets the requested value.
		/// </summary>
		public object NewValue { get; set; }

		/// <summary>
		/// Gets the old value.
		/// </summary>
		public object OldValue { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingChangingEventArgs"/> class.
		/// </summary>
		/// <param name="setting">Setting.</param>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		public SettingChangingEventArgs(Setting setting, object oldValue, object newValue)
		{
			this.Setting = setting;
			this.NewValue = newValue;
			this.OldValue = oldValue;
		}
	}

}
