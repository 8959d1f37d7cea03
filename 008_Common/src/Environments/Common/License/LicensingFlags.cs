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
      
      // The rest of the bits are reserved.


      // High bits are modifier flags that add to the state
      
      // This flag is set if the license state is derived from a license expression which the plugin uses
      LicensedByPluginExpression = 0x20000000,
      HasLicenseKey = 0x40000000,
      IsAllowedDevice = 0x80000000,
   } ;
}
