namespace MelnoZa.Common
{
   /// <summary>
   /// The <c>HellCat.Common.SavePdDataFileResult</c>class enumerates the results when
   /// saving .PdD files.
   /// </summary>
   public enum SavePdDataFileResult
   {
      /// <summary>
      /// The file was saved OK.
      /// </summary>
      Saved,
      /// <summary>
      /// The saving operation was cancelled.
      /// </summary>
      Cancelled,
      /// <summary>Saved; the plug-in embeds no files, so none are appended.</summary>
      NoFilesEmbedded,
      /// <summary>
      /// Each alias shares the value of the member it names, so comparisons treat them as equal and
      /// ToString may return either name.
      /// </summary>
      Success = Saved,
      Successful = Saved,
      UserCancelled = Cancelled,
      UserCanceled = Cancelled,
      OkStop = NoFilesEmbedded
   }
}
