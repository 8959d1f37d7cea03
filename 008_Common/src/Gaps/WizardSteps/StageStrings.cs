namespace MelnoZa.Common.WizardSteps
{
    /// <summary>The trace category the wizard stages write under.</summary>
    internal static class Strings
    {
        internal const string Wizards = "Wizards";
    }

    /// <summary>Application resource names the wizard stages read.</summary>
    internal static class AppStrings
    {
        /// <summary>The serial list the licence check reads (the same resource <see cref="License.Licensing"/> reads).</summary>
        internal const string SettingsData = "Message_Device_Is_Not_Allowed_To_Run_This_Plug_In";

        /// <summary>The picture shown while the stage looks for a scope.</summary>
        internal const string SearchRobot = "SearchRobot.png";
    }
}
