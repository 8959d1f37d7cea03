/*
 * Reacts to a change of scope device on the main form. RefreshDeviceState reads the current device
 * from ScopeDeviceManager. A supported device is handed to the plug-in and reported as connected;
 * an unsupported one is closed and reported; with no device, a formatted status text is shown.
 * Every path then hides the progress bar, runs ProcessCommandLine and calls
 * OnIntelligentProbeStateChanged, in that order. The nested classes hold small predicates and
 * callbacks, plus captured values for message and name matching.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Saving;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;

namespace MelnoZa;

public partial class MainForm : Form, IFileSavable
{
	[Serializable]
	private sealed class ProbeFilters
	{
		/// <summary>
		/// One shared instance whose methods can back the static delegate fields below; those
		/// fields have no initializer, so each stays null until a delegate is stored in it.
		/// </summary>
		public static readonly ProbeFilters Instance = new ProbeFilters();

		public static Func<string, bool> IsNotEmptyTextCache;

		public static Func<string, string> TrimTextCache;

		public static Func<string, bool> StartsWithSlashCache;

		public static Func<string, bool> StartsWithDashCache;

		public static Action ThrowAfterDelayCache;

		public static MethodInvoker ThrowNotImplementedCache;

		public static Func<IDeviceProbeStatus, bool> HasComponentErrorCache;

		public static Func<IDeviceProbeStatus, bool> NeedsPowerCache;

		internal bool IsNotEmptyText(string e)
		{
			return string.IsNullOrEmpty(e) == false;
		}

		internal string TrimText(string e)
		{
			return e.Trim();
		}

		/// <summary>
		/// Unlike IsNotEmptyText, these checks accept no null: calling StartsWith on a null string
		/// throws NullReferenceException.
		/// </summary>
		internal bool StartsWithSlash(string e)
		{
			return e.StartsWith('/');
		}

		internal bool StartsWithDash(string e)
		{
			return e.StartsWith('-');
		}

		/// <summary>
		/// Blocks the calling thread for 600 ms before throwing, so a caller on the UI thread
		/// freezes for that long.
		/// </summary>
		internal void ThrowAfterDelay()
		{
			Thread.Sleep(600);
			throw new Exception(StringResources.GetString(37861));
		}

		internal void ThrowNotImplemented()
		{
			throw new Exception(StringResources.GetString(37883));
		}

		/// <summary>
		/// There is no null check here, unlike NeedsPower, so a null status throws.
		/// </summary>
		internal bool HasComponentError(IDeviceProbeStatus e)
		{
			return e.ProbeComponentErrorOccurred;
		}

		/// <summary>
		/// True only for a non-null status that is connected, requires power and is not powered.
		/// For example, connected + requires power + powered gives false, and null gives false.
		/// </summary>
		internal bool NeedsPower(IDeviceProbeStatus e)
		{
			if (e is not null)
			{
				if (e.IsConnected && e.RequiresPower && !e.IsPowered)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Bundles the form with the event arguments so that ApplyStatusMessage can run later with both
	/// at hand.
	/// </summary>
	private sealed class MessageContext
	{
		public MainForm owner;

		public MessageEventArgs eventArgs;

		internal void ApplyStatusMessage()
		{
			// The flag is set before DoEvents pumps pending messages, so handlers run during the
			// pump already see the load as cancelled.
			owner.LoadCancelled = true;
			Application.DoEvents();
			owner.statusLabel.Text = eventArgs.Message;
		}
	}

	private sealed class ModelNumberFilter
	{
		public string targetName;

		/// <summary>
		/// Ordinal, case-insensitive equality, so "abc" matches "ABC"; two nulls compare as equal
		/// because string.Compare returns 0 for them.
		/// </summary>
		internal bool MatchesName(string e)
		{
			return string.Compare(e, targetName, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}

	private sealed class FeatureFilter
	{
		public string expectedValue;

		internal bool MatchesValue(string e)
		{
			return string.Compare(e, expectedValue, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}

	private void RefreshDeviceState()
	{
        var device = ScopeDeviceManager.Device;
        if (device is not null)
        {
            if (IsSupportedDevice(device))
            {
                Tracer.WriteInfo($"{StringResources.GetString(53379)}{device}{StringResources.GetString(53627)}", string.Empty, true, false, StringResources.GetString(53438), StringResources.GetString(53588), 130);
                if (plugIn is not null)
                {
                    if (plugIn.ActiveScopePropertySupported)
                    {
                        // The plug-in's active scope is replaced only when no virtual scope is in
                        // use, but NewPhysicalScopeConnected is still called whenever the property
                        // is supported.
                        if (NoVirtualScopeInUse)
                        {
                            plugIn.ActiveScope = device;
                        }

                        plugIn.NewPhysicalScopeConnected();
                    }
                }

                statusLabel.Text = device.Information.DisplayName + StringResources.GetString(53506) + MelnoZa.Properties.Resources.LocalizedString145();
                Tracer.WriteInfo(StringResources.GetString(53508) + device.Information.DisplayName + StringResources.GetString(53516), string.Empty, true, false, StringResources.GetString(53438), StringResources.GetString(53588), 131);
            }
            else
            {
                var warning = $"{StringResources.GetString(53539)}{device}{StringResources.GetString(53627)}";
                Tracer.WriteWarning(warning, string.Empty, true, false, StringResources.GetString(53438), StringResources.GetString(53588), 132);
                // The device was captured in a local before closing, so its display name can still
                // be read for the status text.
                ScopeDeviceManager.CloseDevice();
                statusLabel.Text = device.Information.DisplayName + StringResources.GetString(53506) + MelnoZa.Properties.Resources.LocalizedString144();
            }
        }
        else
        {
            // ExportFormat serves as the composite format string and receives a single argument.
            statusLabel.Text = string.Format(CultureInfo.CurrentCulture, ExportFormat, StringResources.GetString(53726));
        }

        progressBar.Visible = false;
        ProcessCommandLine();
        OnIntelligentProbeStateChanged();
    }
}
