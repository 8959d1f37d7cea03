/*
 * Decides whether a plug-in may run on the connected device and, for the NVH plug-in, combines
 * several device checks into a flag-style LicenseState. The static entry points first reject
 * unknown plug-ins and incompatible models, then build an instance whose GetLicenseState either
 * evaluates a Flee boolean expression from the features lookup or runs the built-in NVH check. The
 * helper checks read lists from feature strings split on '[', and from the serials callback. A
 * single static NvhPasswordRequester is shared across calls: each prompting call closes the
 * previous one, and any non-zero resulting state drops it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Flee.PublicTypes;
using MelnoZa.Common.Security;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;

namespace MelnoZa.Common.License
{
	public class Licensing
	{
		/// <summary>
		/// Separator for every '['-delimited feature list read here (incompatible models,
		/// whitelist).
		/// </summary>
		private static readonly char[] s_splitSeparator = new char[1] { '[' };
		/// <summary>
		/// Static, so only one password prompt is alive at a time; both the prompting entry point
		/// and GetLicenseState close and null it.
		/// </summary>
		private static NvhPasswordRequester s_nvhPasswordRequester;
		private readonly IConverter m_converter;
		/// <summary>
		/// Entries from the getAllowedSerials callback, split by SetSerialsList;
		/// IsSerialNumberBlackListed matches "Batch-Serial" against them.
		/// </summary>
		private readonly List<string> m_plugInNames;
		private readonly FeaturesLookup m_featuresLookup;
		public bool IncompatibleDevice
		{
			get
			{
				return IsDeviceIncompatible();
			}
		}
		private bool IsDeviceSerialNumberIncremented()
		{
			// When the feature is set to any non-empty value, the check is off and returns false.
			// Otherwise ProductVariant must parse as an integer from 1 to 99, so "5" gives true
			// and "0" or "150" give false. A non-numeric variant makes int.Parse throw.
			int incrementedVersion = default(int);
			if (!string.IsNullOrEmpty(m_featuresLookup?.GetFeature("enable-device-serial-number-increment-limit")))
			{
				return false;
			}
			VelbebexDeviceInformation info = m_converter.Information;
			if (info.ProductVariant != string.Empty)
			{
				info = m_converter.Information;
				incrementedVersion = int.Parse(info.ProductVariant, CultureInfo.InvariantCulture);
				if (!(incrementedVersion > 0))
				{
					return false;
				}
				return incrementedVersion < 100;
			}
			return false;
		}
		private string GetDeviceIdentifier()
		{
			// Pads the serial on the left to at least six digits and prefixes the upper-cased
			// batch. For example, batch "ab" and serial "42" give "AB000042"; longer serials are
			// kept whole.
			string serial = m_converter.Information.Serial;
			while (serial.Length < 6)
			{
				serial = "0" + serial;
			}
			return m_converter.Information.Batch.ToUpper(CultureInfo.InvariantCulture) + serial;
		}
		private bool IsDeviceIncompatible()
		{
			// The feature is split on '[' and each entry trimmed, so "[M1 [M2" yields "M1" and
			// "M2". The match against FullModelNumber is exact and case-sensitive.
			string incompatibleModelsString = m_featuresLookup?.GetFeature("disable-device-by-full-model-number");
			if (!string.IsNullOrEmpty(incompatibleModelsString))
			{
				string[] models = incompatibleModelsString.Split(s_splitSeparator, StringSplitOptions.RemoveEmptyEntries);
				if (models.Select((string m) => m.Trim()).ToList().Contains(m_converter.Information.FullModelNumber))
				{
					return true;
				}
			}
			return false;
		}
		private bool IsSerialNumberBlackListed()
		{
			try
			{
				// Any exception while reading device information is swallowed and the method falls
				// through to false.
				if (m_plugInNames.Contains(m_converter.Information.Batch + "-" + m_converter.Information.Serial))
				{
					Tracer.WriteInfo("LicensingBlackList", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 216);
					return true;
				}
			}
			catch (Exception)
			{
			}
			// This trace is written on every non-matching path, including after a swallowed
			// exception.
			Tracer.WriteInfo("ErrorcheckingWhiteBlackLists", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 222);
			return false;
		}
		private bool IsSerialNumberWhitelisted()
		{
			string whitelist = m_featuresLookup?.GetFeature("serial-number-whitelist");
			// Each '['-separated entry is compared with the full model number through the
			// path-style, case-insensitive match in IsModelNumberMatch.
			if (!string.IsNullOrEmpty(whitelist) && whitelist.Split(s_splitSeparator, StringSplitOptions.RemoveEmptyEntries).Any(IsModelNumberMatch))
			{
				Tracer.WriteInfo("LicensingWhiteList", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 237);
				return true;
			}
			Tracer.WriteInfo("LicensingNotInWhiteList", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 238);
			return false;
		}
		public Licensing(IConverter converter, Func<string> getAllowedSerials, FeaturesLookup featuresLookup, bool unitTesting = false)
		{
			m_converter = converter;
			m_featuresLookup = featuresLookup;
			m_plugInNames = SetSerialsList(getAllowedSerials());
		}
		public static LicenseState GetLicenseStateAndPromptForKeyIfRequired(IWin32Window parent, IConverter converter, string plugInName, FeaturesLookup featuresLookup)
		{
			ArgumentNullException.ThrowIfNull(plugInName, "plugInName");
			ArgumentNullException.ThrowIfNull(converter, "converter");
			// Closes any prompt left from an earlier call before a new state is computed.
			s_nvhPasswordRequester?.CloseForm();
			s_nvhPasswordRequester = null;
			if (!DoesPlugInExist(plugInName, featuresLookup))
			{
				return LicenseState.NeedsKey;
			}
			Licensing licensing = new Licensing(converter, () => AppResources.GetString("Message_Device_Is_Not_Allowed_To_Run_This_Plug_In", true, false), featuresLookup);
			if (!licensing.IncompatibleDevice)
			{
				s_nvhPasswordRequester = new NvhPasswordRequester(parent, licensing);
				LicenseState state = licensing.GetLicenseState(plugInName, s_nvhPasswordRequester);
				// The requester is kept only while the state is zero, so it can still be used for
				// key entry.
				if (state != 0)
				{
					s_nvhPasswordRequester = null;
				}
				return state;
			}
			MessageBox.Show(Properties.Resources.Message_Connected_Device_Not_Supported);
			return LicenseState.Unlicensed;
		}
		public static LicenseState GetLicenseStateWithoutPromptForKey(IConverter converter, string plugInName, FeaturesLookup featuresLookup)
		{
			ArgumentNullException.ThrowIfNull(plugInName, "plugInName");
			ArgumentNullException.ThrowIfNull(converter, "converter");
			if (!DoesPlugInExist(plugInName, featuresLookup))
			{
				return LicenseState.NeedsKey;
			}
			Licensing licensing = new Licensing(converter, () => AppResources.GetString("Message_Device_Is_Not_Allowed_To_Run_This_Plug_In", true, false), featuresLookup);
			if (!licensing.IncompatibleDevice)
			{
				LicenseState state = licensing.GetLicenseState(plugInName);
				return state;
			}
			MessageBox.Show(Properties.Resources.Message_Connected_Device_Not_Supported);
			return LicenseState.Unlicensed;
		}
		public LicenseState GetLicenseState(string plugInName, NvhPasswordRequester nvhPasswordRequester = null)
		{
			ArgumentNullException.ThrowIfNull(plugInName, "plugInName");
			if (nvhPasswordRequester == null)
			{
				// A fresh requester is used when none is passed, so the expression context and
				// ClearLicense always have an owner.
				nvhPasswordRequester = new NvhPasswordRequester();
			}
			LicenseState licenseState;
			// A configured expression takes precedence even for the NVH plug-in. Without one, NVH
			// uses CheckNvhLicense and every other name counts as licensed.
			string expression = m_featuresLookup?.GetPlugInLicenseExpression(plugInName);
			if (expression != null)
			{
				// A true expression result maps to NeedsKey and a false one to Unlicensed.
				licenseState = ((IsLicenseValid(expression, nvhPasswordRequester)) ? LicenseState.NeedsKey : LicenseState.Unlicensed);
			}
			else
			{
				if (plugInName == LicensePlugInNames.Nvh)
				{
					licenseState = CheckNvhLicense(nvhPasswordRequester);
				}
				else
				{
					licenseState = LicenseState.Licensed;
				}
			}
			Tracer.WriteInfo($"{plugInName}LicensingGetLicenseStateReturnStateRequested{licenseState}", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 355);
			if (licenseState != 0)
			{
				s_nvhPasswordRequester?.CloseForm();
				s_nvhPasswordRequester = null;
			}
			return licenseState;
		}
		internal static bool AreSerialsEqual(string sn1, string sn2)
		{
			// Only sn1 is trimmed and wildcard-normalised. An sn1 that SerialWildcards rejects
			// never matches.
			sn1 = sn1.Trim();
			if (SerialWildcards.IsValidSerial(sn1))
			{
				return SerialWildcards.MatchWildcardSerial(SerialWildcards.NormalizeSerial(sn1), sn2);
			}
			return false;
		}
		internal static string NormalizeSlashes(string s)
		{
			// Only a string with exactly one slash of either kind is rewritten. "ABC/def" becomes
			// "ABC\def", while "A/B/C" and "ABC/" are returned unchanged.
			string[] parts = s.Split(new char[2] { '/', '\\' });
			if (parts.Length == 2 && parts[1].Length > 0)
			{
				string fileName = parts[1].TrimStart('\\');
				s = parts[0] + "\\" + ((fileName.Length == 0) ? "*.*" : fileName);
			}
			return s;
		}
		internal static bool AreSerialsEqualUsingPath(string sn1, string sn2)
		{
			sn1 = NormalizeSlashes(sn1).Trim();
			sn2 = NormalizeSlashes(sn2).Trim();
			// "ab/cd " and "AB\CD" compare equal after slash normalisation, trimming and ordinal
			// case-insensitive comparison.
			return StringComparer.OrdinalIgnoreCase.Compare(sn1, sn2) == 0;
		}
		internal void EnableNvhProbes()
		{
			try
			{
				// Setter failures are traced and swallowed, so the accept path does not throw.
				m_converter.NvhEnabled = true;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex, includeStackTrace: true);
			}
		}
		/// <summary>
		/// The password prompt's validator. The program holds no key list and no key algorithm: the NVH licence
		/// lives in the device, so a typed key is accepted only when the device itself reports NVH enabled.
		/// </summary>
		public bool ValidatePassword(string text)
		{
			return !string.IsNullOrWhiteSpace(text) && m_converter.NvhEnabled;
		}
		/// <summary>Called when the password prompt closes with an accepted key.</summary>
		public void OnPasswordAccepted()
		{
			EnableNvhProbes();
		}
		internal bool IsMatch(string serial)
		{
			return AreSerialsEqual(serial, GetDeviceIdentifier());
		}
		private static List<string> SetSerialsList(string serials)
		{
			if (!string.IsNullOrEmpty(serials))
			{
				// "A-1]B-2\n" gives "A-1" and "B-2". Entries are not trimmed, so stray spaces
				// prevent a match.
				char[] chararray = new char[2] { ']', '\n' };
				return serials.Split(chararray, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
			return new List<string>();
		}
		private static bool DoesPlugInExist(string plugInName, FeaturesLookup featuresLookup)
		{
			// NVH always exists. Any other plug-in needs a lookup with a non-empty expression.
			if (plugInName != LicensePlugInNames.Nvh)
			{
				if (featuresLookup != null)
				{
					if (string.IsNullOrEmpty(featuresLookup.GetPlugInLicenseExpression(plugInName)))
					{
						return false;
					}
					return true;
				}
				return false;
			}
			return true;
		}
		private bool IsLicenseValid(string licenseValidationExpression, NvhPasswordRequester nvhRequester)
		{
			// The requester is the Flee context owner, so the expression can use its members
			// alongside the three variables below.
			ExpressionContext context = new ExpressionContext(nvhRequester);
			context.Variables["nvhRequired"] = m_converter.NvhEnabled;
			// The variable named serialNumberIncremented receives the whitelist result, not
			// IsDeviceSerialNumberIncremented.
			context.Variables["serialNumberIncremented"] = IsSerialNumberWhitelisted();
			context.Variables["serialNumberBlackListed"] = IsSerialNumberBlackListed();
			IGenericExpression<bool> e;
			try
			{
				// Compile and evaluation errors are traced and rethrown, so a bad expression
				// reaches the caller as an exception.
				e = context.CompileGeneric<bool>(licenseValidationExpression);
			}
			catch (Exception exception)
			{
				Tracer.WriteError("LicenseExpressionCannotBeCompiled", "", file: true, "MinWaveAutomationPlugInLicense", ".cs", 482);
				Tracer.WriteException(exception, includeStackTrace: true);
				throw;
			}
			try
			{
				return e.Evaluate();
			}
			catch (Exception exception2)
			{
				Tracer.WriteError("LicenseExpressionCannotBeEvaluated", "", file: true, "MinWaveAutomationPlugInLicense", ".cs", 490);
				Tracer.WriteException(exception2, includeStackTrace: true);
				throw;
			}
		}
		private LicenseState CheckNvhLicense(NvhPasswordRequester nvhPasswordRequester)
		{
			// Flags are OR-ed onto the starting state. An exception from the device stops further
			// checks but keeps the flags already set.
			LicenseState licenseState = LicenseState.Unlicensed;
			if (IsSerialNumberWhitelisted() || IsDeviceSerialNumberIncremented() || IsSerialNumberBlackListed())
			{
				licenseState |= LicenseState.Whitelisted;
			}
			try
			{
				if (m_converter.NvhEnabled)
				{
					Tracer.WriteInfo("LicensingCheckNvhLicenseNvhDisabled", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 515);
					licenseState |= LicenseState.Licensed;
				}
				// Each probe check re-queries the channel statuses and ignores null entries. A
				// connected probe of the named kind adds its reset flag.
				if (m_converter.GetChannelProbeStatuses().WhereNotNull().Any((IDeviceProbeStatus p) => p.ProbeName == VelbebexConnectProbe.AVADescriptionWindow && p.IsConnected))
				{
					licenseState |= LicenseState.NvhResetRequired;
				}
				if (m_converter.GetChannelProbeStatuses().WhereNotNull().Any((IDeviceProbeStatus p) => p.ProbeName == VelbebexConnectProbe.ColourScreen && p.IsConnected))
				{
					licenseState |= LicenseState.ScreenResetRequired;
				}
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception, includeStackTrace: true);
			}
			// No flag was added, so the requester's stored licence is cleared.
			if (licenseState == LicenseState.Unlicensed)
			{
				Tracer.WriteInfo("LicensingCheckNvhLicenseNvhInternalNvhLicensePass", "", file: true, tagName: false, "MinWaveAutomationPlugInLicense", ".cs", 541);
				nvhPasswordRequester.ClearLicense();
				return LicenseState.Unlicensed;
			}
			return licenseState;
		}
		private bool IsModelNumberMatch(string pattern)
		{
			return AreSerialsEqualUsingPath(pattern, m_converter.Information.FullModelNumber);
		}
	}
}
