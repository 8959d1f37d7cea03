namespace MelnoZa.Common.ErrorMessageHandling
{
   /// <summary>
   /// The exit codes returned when running from the command line.
   /// </summary>
   public enum CommandLineExitCode
   {
      SuccessfulExecution = 0,
      GeneralError = 1,
      UnknownFileExtension = 2,
      AtfxConversionNotSupportedForSourceFile = 3,
      AtfxDestinationUnavailable = 4,
      NvhStartValue = 1000,
      /// <summary>
      /// Aliases: InvalidFile exits with 2 and OutputFileIsNotValid with 4, the same codes they
      /// name.
      /// </summary>
      InvalidFile = UnknownFileExtension,
      OutputFileIsNotValid = AtfxDestinationUnavailable
   }
}
