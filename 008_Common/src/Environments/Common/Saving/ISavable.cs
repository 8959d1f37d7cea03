using System.Collections.Generic;
using System.IO;

namespace MelnoZa.Common.Saving
{
   /// <summary>
   /// The interface for all savable objects.
   /// </summary>
   public interface ISavable
   {
      /// <summary>
      /// Saves the object to a stream.
      /// </summary>
      /// <param name="writer">The stream to save the object to.</param>
      /// <param name="filesToEmbed">Dictionary with file sin the file system to embed - filename as key and data as byte array as value</param>
      void Save(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed);
   }
}
