namespace MelnoZa.Common
{
   /// <summary>
   /// Enumerates measurement systems.
   /// </summary>
   public enum MeasurementSystems
   {
      /// <summary>
      /// User defined.
      /// </summary>
      UserDefined = -2,
      /// <summary>
      /// Default, which each scope will decide towards itself what to use as the default.
      /// </summary>
      Default = -1,
      /// <summary>
      /// Metric. Scopes with a choice will probably use C and mm/m/s.
      /// </summary>
      Metric = 0,
      /// <summary>
      /// Imperial, scopes with a choice will probably use F and inches/feet/feet per second.
      /// </summary>
      Imperial = 1,
      /// <summary>
      /// Declared last but numerically the lowest value. Code that orders or compares these by
      /// value sees it before UserDefined.
      /// </summary>
      Invalid = -3
   }
}
