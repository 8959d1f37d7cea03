using System;
using System.ComponentModel;
using System.Windows.Input;

namespace MelnoZa.Common.Controls
{
	/// <summary>
	/// Provides a link label with MVVM command support.
	/// </summary>
	[DesignerCategory("MVVM")]
	public sealed class CommandLinkLabel : System.Windows.Forms.LinkLabel
	{
		#region Fields

		private ICommand command;
		private object commandParameter;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the command fired when the link label is clicked.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(false)]
		[Bindable(true)]
		public ICommand Command
		{
			get { return command; }
			set
			{
				if (command != value)
				{
					// Detach from the old command first, so a replaced command can no longer
					// toggle Enabled or keep this label alive through its event.
					if (command != null)
						command.CanExecuteChanged -= HandleCanExecuteChanged;
					command = value;
					if (value != null)
					{
						// Enabled is synced at once; assigning null leaves Enabled as it was.
						Enabled = value.CanExecute(CommandParameter);
						value.CanExecuteChanged += HandleCanExecuteChanged;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the command parameter to supply to the command.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Bindable(true)]
		public object CommandParameter
		{
			get { return commandParameter; }
			set
			{
				if (commandParameter != value)
				{
					commandParameter = value;
					// CanExecute may depend on the parameter, so the enabled state is re-queried.
					HandleCanExecuteChanged(this, EventArgs.Empty);
				}
			}
		}

		#endregion

		#region Methods

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			// Re-checked at click time, since the state can change between the last notification
			// and the click.
			if (Command != null && Command.CanExecute(CommandParameter))
				Command.Execute(CommandParameter);
		}
		void HandleCanExecuteChanged(object sender, EventArgs e)
		{
			if (Command != null)
				Enabled = Command.CanExecute(CommandParameter);
		}

		#endregion
	}
}
