using System;

namespace MelnoZa.Common.ErrorMessageHandling
{
   /// <summary>
   /// The actions to take when reporting an error.
   /// </summary>
   [Flags]
   public enum ReportActions
   {
      ShowMessageBox = 0x01,
      WriteToTracer = 0x02,
      ReportOnCommandLine = 0x04,
      ThrowException = 0x08,
      ExitApplication = 0x10,
      ExitApplicationIfGuiErrorDisplayIsSuppressed = 0x20,
      Auto = 0x40,
      /// <summary>
      /// Alias of ShowMessageBox: both set bit 0x01, so combining them adds nothing.
      /// </summary>
      ShowMessage = ShowMessageBox
   }
}
