using System;

namespace MelnoZa.Common.License
{
   /// <summary>
   /// This enum describes the possible license states.
   /// </summary>
   [Flags]
   public enum LicenseState : uint
   {
      /// <summary>
      /// Not licensed - demo mode
      /// </summary>
      NotLicensed = 0,

      /// <summary>No licence (the state a check starts from and the state of a refused device).</summary>
      Unlicensed = NotLicensed,
      /// <summary>
      /// Init and LicenseInvalid also equal zero, so they cannot be told apart from NotLicensed,
      /// and HasFlag on any of them is always true.
      /// </summary>
      Init = NotLicensed,
      LicenseInvalid = NotLicensed,
      
      
      // Low bits
      // These indicate the state of certain separately licensed features.
      // Those features can be set by the license file on option level.
      
      /// <summary>
      /// A license check has shown that there is enough number of Triaxis channels
      /// to handle a Triaxial accelerometer connected.
      /// </summary>
      TriaxialAccelerometerConnected = 0x00000001,
      
      /// <summary>
      /// A license check has shown that there is enough number of Bnc License Flags
      /// to handle a Bnc Plus Microphone connected.
      /// </summary>
      BncPlusMicrophoneConnected = 0x00000002,
      
      /// <summary>The plug-in may run on the device.</summary>
      Licensed = 0x00000004,
      /// <summary>
      /// Aliases of Licensed: each tests the same bit, 0x04.
      /// </summary>
      LicenseOk = Licensed,
      HadKey = Licensed,

      /// <summary>The plug-in is not licensed for the device: a licence key is needed.</summary>
      NeedsKey = 0x00000008,

      /// <summary>The device's serial or model number is on the features' white list.</summary>
      Whitelisted = 0x00000010,

      /// <summary>An NVH reset probe is connected.</summary>
      NvhResetRequired = 0x00000020,

      /// <summary>A colour screen probe is connected.</summary>
      ScreenResetRequired = 0x00000040,

      // Plug-ins a permission set covers
      Nvh = 0x00000100,
      PropshaftBalancing = 0x00000200,
      CylinderCompression = 0x00000400,

      // The rest of the bits are reserved.


      // High bits are modifier flags that add to the state
      
      // This flag is set if the license state is derived from a license expression which the plugin uses
      LicensedByPluginExpression = 0x20000000,
      HasLicenseKey = 0x40000000,
      /// <summary>
      /// The top bit needs the uint base type; in an int enum this value would not fit.
      /// </summary>
      IsAllowedDevice = 0x80000000,
   } ;
}
