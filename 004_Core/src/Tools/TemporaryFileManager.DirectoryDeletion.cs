namespace QuavoRix
{
    using System;
    using System.IO;
    using System.Threading;

    public static partial class TemporaryFileManager
    {
        /// <summary>
        /// Deletes the files in this instance's temporary files folder. Returns false when the folder is the
        /// user's shared temporary folder (nothing is deleted there), is missing, or a file could not be deleted.
        /// </summary>
        private static bool DeleteTemporaryFilesDirectoryContent()
        {
            // Deletion runs only in a folder this instance owns, and a missing folder is not an
            // error.
            if (!TemporaryFilesDirectoryIsUniqueToThisApplicationInstance || !Directory.Exists(TemporaryFilesDirectory))
            {
                return false;
            }

            return DeleteFolderContentFiles(TemporaryFilesDirectory);
        }

        /// <summary>
        /// Deletes the folder <paramref name="path"/> and everything in it, trying three times.
        /// </summary>
        private static bool TryDeleteDirectoryWithRetry(string path)
        {
            // Up to three attempts 100 ms apart, for files still locked or held open. Any other
            // exception propagates at once.
            for (int attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                    }

                    // A folder that is already gone counts as success.
                    return true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
                catch (UnauthorizedAccessException)
                {
                    Thread.Sleep(100);
                }
            }

            // This is reached after three failures, and the last one still sleeps 100 ms first.
            return false;
        }
    }
}
