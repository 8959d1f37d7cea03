/*
 * Tracks the state of a modal warning dialog shown when probe status changes during data capture.
 * ShowDialog blocks on a single Abort-button TaskDialog. While it is open, DialogVisible is true
 * and CloseDialog can shut it from code, for example after a caller finds, through
 * ProbesMatchEnablingClosureOfDialog, that the current statuses equal the stored target. Choosing
 * Abort clears the target and the restart flag and then raises DialogClosedManually.
 */
using Velbebex.Common.Dal.DeviceProbes;

using System;
using System.Windows.Forms;

namespace MelnoZa.Common
{
	public class ProbeChangeDuringCaptureHandling
	{
		private TaskDialogPage? taskDialogPage;
		private EventHandler? dialogClosedManually;
		private bool intelligentProbeStatusChangedDuringDataCollection;
		private IDeviceProbeStatus[]? probeStatesRequiredToAutomaticallyCloseProbesDialog;
		private IDeviceProbeStatus[]? previousProbeStatuses;
		private bool startDataCaptureAfterProbesHaveBeenRestored;

		public event EventHandler? DialogClosedManually
		{
			add { dialogClosedManually += value; }
			remove { dialogClosedManually -= value; }
		}

		public bool IntelligentProbeStatusChangedDuringDataCollection { get => intelligentProbeStatusChangedDuringDataCollection; set => intelligentProbeStatusChangedDuringDataCollection = value; }
		public IDeviceProbeStatus[]? ProbeStatesRequiredToAutomaticallyCloseProbesDialog { get => probeStatesRequiredToAutomaticallyCloseProbesDialog; set => probeStatesRequiredToAutomaticallyCloseProbesDialog = value; }
		public IDeviceProbeStatus[]? PreviousProbeStatuses { get => previousProbeStatuses; set => previousProbeStatuses = value; }
		public bool DialogVisible { get => taskDialogPage?.BoundDialog is object; }
		public bool StartDataCaptureAfterProbesHaveBeenRestored { get => startDataCaptureAfterProbesHaveBeenRestored; set => startDataCaptureAfterProbesHaveBeenRestored = value; }

		/// <summary>
		/// Two null arrays count as equal, and arrays of different length never do. Elements are
		/// compared pairwise, and two disconnected probes count as equal whatever their other
		/// fields hold. For example, [disconnected X, connected B] matches [disconnected Y,
		/// connected B].
		/// </summary>
		public static bool ProbeStatusesAreEqual(IDeviceProbeStatus[]? channelProbeStatuses1, IDeviceProbeStatus[]? channelProbeStatuses2)
		{
			if (channelProbeStatuses1 is null && channelProbeStatuses2 is null)
				return true;
			if (channelProbeStatuses1 is null || channelProbeStatuses2 is null)
				return false;
			if (channelProbeStatuses1.Length != channelProbeStatuses2.Length)
				return false;

			for(int i = 0; i < channelProbeStatuses1.Length; ++i)
			{
				IDeviceProbeStatus probeStatusInstance1 = channelProbeStatuses1[i];
				IDeviceProbeStatus probeStatusInstance2 = channelProbeStatuses2[i];

				if (probeStatusInstance1 is null && probeStatusInstance2 is null)
					continue;

				if (probeStatusInstance1 is null || probeStatusInstance2 is null)
					return false;

				if(!probeStatusInstance1.IsConnected && !probeStatusInstance2.IsConnected)
					continue;

				if (!probeStatusInstance1.Equals(probeStatusInstance2))
					return false;
			}

			return true;
		}

		public bool ProbesMatchEnablingClosureOfDialog(IDeviceProbeStatus[]? channelProbeStatuses)
		{
			// A null input returns false even when the target is also null, although
			// ProbeStatusesAreEqual would treat that pair as equal.
			if(channelProbeStatuses is not null)
			 return ProbeStatusesAreEqual(channelProbeStatuses, ProbeStatesRequiredToAutomaticallyCloseProbesDialog);
		
			return false;
		}

		/// <summary>
		/// Returns whether a dialog was open; closing it ends the blocking ShowDialog call.
		/// </summary>
		public bool CloseDialog()
		{
			bool dialogIsVisible = DialogVisible;

			if (dialogIsVisible)
			{
				if (taskDialogPage is not null)
					taskDialogPage.BoundDialog.Close();
			}

			return dialogIsVisible;
		}

		public TaskDialogButton ShowDialog(Form ownerWindow, string messageText, string caption, string heading)
		{ 
			TaskDialogButton cancelButton = TaskDialogButton.Abort;

			taskDialogPage = new TaskDialogPage()
			{
				Text = messageText,
				Buttons = { cancelButton },
				Heading = heading,
				Caption = caption,
				Icon = TaskDialogIcon.Warning,
			};

			// Blocks until the user picks a button or CloseDialog closes the page.
			TaskDialogButton button = TaskDialog.ShowDialog(ownerWindow, taskDialogPage);
			// Cleared here so DialogVisible reports false once the modal call has returned.
			taskDialogPage = null;

			// Only Abort resets the stored target and the restart flag; any other result leaves
			// them untouched.
			if (button == cancelButton)
			{
				taskDialogPage = null;
				ProbeStatesRequiredToAutomaticallyCloseProbesDialog = null;
				StartDataCaptureAfterProbesHaveBeenRestored = false;
				OnDialogClosedManually();
			}

			return button;
		}

		protected virtual void OnDialogClosedManually()
		{
			// Copied to a local so that an unsubscribe between the check and the call cannot null
			// the delegate.
			var handler = dialogClosedManually;
			if (handler is null)
				return;
			handler(this, EventArgs.Empty);
		}
	}
}
