namespace MelnoZa.Common
{
   /// <summary>
   /// The interface for time domain graphs.
   /// </summary>
   public interface ITimeDomainGraph
   {
      /// <summary>
      /// Clears the graphs.
      /// </summary>
      void ClearGraphs();
   }
}
