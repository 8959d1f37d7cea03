namespace MelnoZa.Common
{
   /// <summary>
   /// The return value to <c>IHellCatPlugIn.ImportRawFileData</c>
   /// to indicate if file and content was supported (<c>FileSupported</c>)
   /// or not (<c>FileNotSupported</c>).
   /// </summary>
   public enum RawFileSupport
   {
      /// <summary>
      /// The raw file format for rawfiles is supported.
      /// </summary>
      FileSupported,
      /// <summary>
      /// The raw file format for rawfiles is not supported.
      /// </summary>
      FileNotSupported,
      /// <summary>
      /// Both aliases equal FileNotSupported; FileSupported is 0, so a default value reads as
      /// supported.
      /// </summary>
      NotSupported = FileNotSupported,
      Unsupported = FileNotSupported
   }
}
