/*
 * Holds the licensing plug-in name strings and extension methods that read a LicenseState flags
 * value to tell whether any or all permissions are granted.
 */
namespace MelnoZa.Common.License
{
    public static class LicensePlugInNames
    {
        public static readonly string Nvh = "Nvh";
        public static readonly string PropshaftBalancing = "PropshaftBalancing";
        public static readonly string CylinderCompression = "CylinderCompression";
        public static readonly string BatteryTest = "BatteryTest";
    }

    public static class LicenseStateExtensions
    {
        /// <summary>
        /// Compares only against Init, so any other value counts as having a permission.
        /// </summary>
        public static bool HasAnyPermission(this LicenseState state) => state != LicenseState.Init;

        /// <summary>
        /// Each HasFlag call needs all bits of that flag to be set, and flags other than these
        /// three do not change the result.
        /// </summary>
        public static bool HasAllPermissions(this LicenseState state) =>
            state.HasFlag(LicenseState.Nvh) &&
            state.HasFlag(LicenseState.PropshaftBalancing) &&
            state.HasFlag(LicenseState.CylinderCompression);

    }    
}
