namespace MelnoZa.Common
{
   /// <summary>
   /// Whether loading progress windows are to be displayed.
   /// </summary>
   public enum LoadingProgressWindowsRequirements
   {
      /// <summary>
      /// Do not display any loading progress window.
      /// </summary>
      DoNotDisplay,
      /// <summary>
      /// Display loading progress windows where available.
      /// </summary>
      DisplayWhereAvailable,
      /// <summary>
      /// Aliases: None is 0 and Required is 1, matching the members they name.
      /// </summary>
      None = DoNotDisplay,
      Required = DisplayWhereAvailable
   }
}
