/*
 * Saves .PdD data to a stream and takes feedback text through a write-only property.
 */
using System.IO;

namespace MelnoZa.Common.Saving
{
   public interface IFileSavable
   {
      string FeedbackText { set; }

      SavePdDataFileResult SavePdDataFile (Stream stream);
   }
}
