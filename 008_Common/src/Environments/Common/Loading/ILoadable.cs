using System.IO;

namespace MelnoZa.Common.Loading
{
   /// <summary>
   /// The interface for all loadable objects.
   /// </summary>
   public interface ILoadable
   {
      /// <summary>
      /// Loads the object.
      /// </summary>
      void LoadObject(BinaryReader reader, AppendedFileDataReader appendedFileDataReader);
   }
}
