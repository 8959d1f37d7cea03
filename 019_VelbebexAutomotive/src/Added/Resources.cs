/*
 * Exposes named Resources.resx strings as static properties, each read through the resource
 * manager in the culture GetCulture returns. It also adds two small holders used by the J2534
 * sessions and by validation tracing.
 */
namespace Velbebex.Automotive.Properties
{
    // The named strings of Resources.resx that the callers read besides the numbered ones of Resources.Designer.cs.
    internal sealed partial class Resources
    {
        /// <summary>
        /// nameof makes the property name the resource key, so renaming a property changes which
        /// entry is read. A missing key yields null from ResourceManager.GetString.
        /// </summary>
        internal static string usingSelectedVciWithSelectedProtocol => GetString(nameof(usingSelectedVciWithSelectedProtocol));

        internal static string _andName_ => GetString(nameof(_andName_));

        internal static string _tryingToConnect => GetString(nameof(_tryingToConnect));

        internal static string RunWithCvnUpdateDisabled => GetString(nameof(RunWithCvnUpdateDisabled));

        internal static string cannotJoinReadCommunicationTask => GetString(nameof(cannotJoinReadCommunicationTask));

        internal static string ObdiiHandlerTaskEnterCommunicationLoop => GetString(nameof(ObdiiHandlerTaskEnterCommunicationLoop));

        internal static string PreviousStateExcludingRoadSpeedUnitsSetStateShouldNeverEqualStateMachineState =>
            GetString(nameof(PreviousStateExcludingRoadSpeedUnitsSetStateShouldNeverEqualStateMachineState));

        internal static string CommunicationError => GetString(nameof(CommunicationError));

        internal static string Enum_WindowType_Hann => GetString(nameof(Enum_WindowType_Hann));

        internal static string Enum_WindowType_Rectangular => GetString(nameof(Enum_WindowType_Rectangular));

        internal static string Enum_WindowType_Flattop => GetString(nameof(Enum_WindowType_Flattop));

        /// <summary>
        /// Nothing is cached, so every property access repeats this lookup.
        /// </summary>
        private static string GetString(string name) => GetResourceManager().GetString(name, GetCulture());
    }
}

namespace Velbebex.Automotive
{
    /// <summary>The localized messages of the J2534 protocol sessions.</summary>
    internal static class Localization
    {
        /// <summary>
        /// This forwards to the resource property, so the text follows the resource culture at the
        /// moment it is read.
        /// </summary>
        internal static string CommunicationError => Properties.Resources.CommunicationError;
    }

    /// <summary>The trace category of validation messages.</summary>
    internal static class Validation
    {
        internal const string ErrorMessageSplitter = "Validation";
    }
}
