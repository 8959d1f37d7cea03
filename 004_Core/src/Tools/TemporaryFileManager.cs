namespace QuavoRix
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// The <see cref="TemporaryFileManager"/> class provides helper logic for working with temporary files.
    /// </summary>
    /// <remarks>
    /// The temporary files folder can be accessed (via <see cref="TemporaryFilesDirectory"/>) before calling
    /// <see cref="EnsureTemporaryFilesDirectoryExists"/> - this means the path will be correct, just the folder might not exist yet.
    /// Call <see cref="EnsureTemporaryFilesDirectoryExists"/> before doing anything that expects to write files to the temp folder.
    /// </remarks>
    public static partial class TemporaryFileManager
    {
        /// <summary>
        /// Synchronizes access to the temporary files directory.
        /// </summary>
        private static readonly Lock s_temporaryFilesDirectoryLock = new Lock();

        /// <summary>
        /// Name of the temporary directory for Velbebex.
        /// </summary>
        private static readonly string s_velbebexTemporaryDirectoryName = "Velbebex_TemporaryFiles";

        /// <summary>
        /// Absolute path to the temporary directory for current-user-current-user.
        /// </summary>
        private static readonly string s_userTemporaryDirectory;

        /// <summary>
        /// Owns the mutex entry for this process' temporary files directory: a one-count <see cref="Semaphore"/>,
        /// which (unlike a <see cref="Mutex"/>) stays held when the thread that took it ends.
        /// </summary>
        private static Semaphore? s_temporaryFilesDirectoryMutex;

        /// <summary>
        /// Set when a named mutex could not be opened or created.
        /// </summary>
        private static bool s_mutexCreationFailed;

        /// <summary>
        /// Absolute path to the temporary folder for the current-user-current-user Velbebex.
        /// </summary>
        private static readonly string s_velbebexTemporaryDirectory;

        /// <summary>
        /// Absolute path to the temporary folder for the instance.
        /// </summary>
        private static string s_temporaryFilesDirectory;

        /// <summary>
        /// Initializes static members of the <see cref="TemporaryFileManager"/> class.
        /// </summary>
        static TemporaryFileManager()
        {
            s_userTemporaryDirectory = Path.GetTempPath();
            s_velbebexTemporaryDirectory = Path.Combine(s_userTemporaryDirectory, s_velbebexTemporaryDirectoryName);

            AcquireUniqueTemporaryFilesDirectory();
        }

        /// <summary>
        /// Gets absolute path to the working directory, for the current-user-current-user's temporary Velbebex files.
        /// </summary>
        public static string VelbebexTemporaryDirectory
        {
            get { return s_velbebexTemporaryDirectory; }
        }

        /// <summary>
        /// Gets absolute path to the working directory, for the instance's temporary files.
        /// </summary>
        public static string TemporaryFilesDirectory
        {
            get
            {
                return s_temporaryFilesDirectory;
            }

            private set
            {
                s_temporaryFilesDirectory = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="TemporaryFilesDirectory"/> is unique to this Velbebex instance.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the instance of Velbebex has its own <see cref="TemporaryFilesDirectory"/>,
        /// <see langword="false" /> if the instance is sharing a generic <see cref="Path.GetTempPath"/>.
        /// </value>
        public static bool TemporaryFilesDirectoryIsUniqueToThisApplicationInstance
        {
            get
            {
                return TemporaryFilesDirectory != s_userTemporaryDirectory;
            }
        }

        /// <summary>
        /// Ensures that the <see cref="TemporaryFilesDirectory"/> exists.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the directoty exists when done, <see langword="false"/> if we failed to create it.
        /// </returns>
        public static bool EnsureTemporaryFilesDirectoryExists()
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                try
                {
                    Directory.CreateDirectory(TemporaryFilesDirectory);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Retrieves a full unused temporary filename in the global <see cref="TemporaryFilesDirectory"/> and returns its absolute path.
        /// </summary>
        /// <param name="ensureNoMatchingFileIsAlreadyPresent">
        /// If <see langword="true" /> then we ensure that the filename is not used by a file that currently exists on disk.
        /// If <see langword="false" /> then no such file existance check is performed; this is useful (i.e. faster) if you're making a new temporary folder structure from scratch, for example.
        /// </param>
        /// <param name="requiredExtension">
        /// If specified will force the returned filename to use a specific file extension. Otherwise a random extension will be used.
        /// </param>
        /// <returns>
        /// The (possibly absolute) path to the randomly-named file.
        /// </returns>
        public static string GetRandomFileName(bool ensureNoMatchingFileIsAlreadyPresent = true, string requiredExtension = "")
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                string filename;

                do
                {
                    filename = Path.GetRandomFileName();

                    if (!string.IsNullOrEmpty(requiredExtension))
                    {
                        filename = Path.ChangeExtension(filename, requiredExtension);
                    }

                    filename = Path.Combine(TemporaryFilesDirectory, filename);

                    if (!ensureNoMatchingFileIsAlreadyPresent)
                    {
                        break;
                    }
                }
                while (File.Exists(filename));

                return filename;
            }
        }

        /// <summary>
        /// Retrieves full unused temporary filenames in the global <see cref="TemporaryFilesDirectory"/> and returns its absolute path.
        /// </summary>
        /// <param name="count">
        /// Number of temporary filenames to return.
        /// </param>
        /// <param name="ensureNoMatchingFileIsAlreadyPresent">
        /// If <see langword="true" /> then we ensure no filename refers to a file that currently exists on disk.
        /// If <see langword="false" /> then no such file existance check is performed; this is useful (i.e. faster) if you're making a new temporary folder structure from scratch, for example.
        /// </param>
        /// <param name="requiredExtension">
        /// If specified will force all returned filenames to use a specific file extension. Otherwise a random extension will be used for each.
        /// </param>
        /// <returns>
        /// (Possibly absolute) paths to <paramref name="count" />-many randomly-named files.
        /// </returns>
        public static string[] GetRandomTemporaryFilenames(int count, bool ensureNoMatchingFileIsAlreadyPresent = true, string requiredExtension = "")
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                string[] result = new string[count];
                for (int i = 0; i < count; i++)
                {
                    result[i] = GetRandomFileName(ensureNoMatchingFileIsAlreadyPresent, requiredExtension);
                }

                return result;
            }
        }

        /// <summary>
        /// Attempts to delete the temporary files folder.
        /// </summary>
        /// <remarks>
        /// This should be called when the Velbebex program is closing down soon.
        /// If deletion of the temporary files fails, it will be attempted again when Velbebex is next run,
        /// but nothing will be lost - the folder is specific to this Velbebex user.
        /// </remarks>
        public static void CleanUpForApplicationClosing()
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                if (DeleteTemporaryFilesDirectoryContent())
                {
                    TryDeleteDirectoryWithRetry(TemporaryFilesDirectory);
                }

                DeletePreviouslyAbandonedTemporaryFiles();
            }
        }

        /// <summary>
        /// Deletes all temporary files for other abandoned Velbebex instances for the given user.
        /// </summary>
        public static void DeletePreviouslyAbandonedTemporaryFiles()
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                try
                {
                    if (!Directory.Exists(VelbebexTemporaryDirectory))
                    {
                        return;
                    }

                    string[] dirs = Directory.GetDirectories(VelbebexTemporaryDirectory);

                    for (int i = 0; i < dirs.Length; i++)
                    {
                        string d = dirs[i];

                        if (TemporaryFilesDirectory == d)
                        {
                            continue;
                        }

                        if (!long.TryParse(Path.GetFileName(d), NumberStyles.None, CultureInfo.InvariantCulture, out long candidateId))
                        {
                            continue;
                        }

                        Semaphore? checkMutex = TryAcquireMutex(CreateMutexName(candidateId));

                        try
                        {
                            if (checkMutex is not null)
                            {
                                TryDeleteDirectoryWithRetry(d);
                                checkMutex.Release();
                            }
                        }
                        finally
                        {
                            if (checkMutex is not null)
                            {
                                checkMutex.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Attempts to delete all files stored inside the given <paramref name="path"/> directory.
        /// </summary>
        /// <param name="path">
        /// A folder found at this path will have all its content files deleted (but not the folder
        /// itself, nor any subfolders).
        /// </param>
        /// <returns>
        /// <see langword="true" /> if all files were deleted. <see langword="false" /> if some files were not deleted.
        /// </returns>
        private static bool DeleteFolderContentFiles(string path)
        {
            bool allDeleted = true;

            try
            {
                string[] files = Directory.GetFiles(path);

                for (int i = 0; i < files.Length; i++)
                {
                    string fileToDelete = files[i];

                    try
                    {
                        File.SetAttributes(fileToDelete, FileAttributes.Normal);
                    }
                    catch
                    {
                    }

                    try
                    {
                        File.Delete(fileToDelete);
                    }
                    catch
                    {
                        allDeleted = false;
                    }
                }
            }
            catch
            {
                allDeleted = false;
            }

            return allDeleted;
        }

        private static string CreateTemporaryDirectoryPath(long id)
        {
            string candidateNumber = id.ToString(CultureInfo.InvariantCulture);
            return Path.Combine(VelbebexTemporaryDirectory, candidateNumber);
        }

        private static string CreateMutexName(long id)
        {
            return s_velbebexTemporaryDirectoryName + "_" + id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Attempts to acquire a mutex, with the given <paramref name="name"/>.
        /// </summary>
        /// <param name="name">
        /// We attempt to lock a mutex with this name.
        /// </param>
        /// <returns>
        /// The <see cref="Semaphore" /> lock object is returned if we were successfully able to acquire it.
        /// <see langword="null" /> is returned if someone else has already acquired this mutex in another process
        /// (so they're already in use).
        /// </returns>
        private static Semaphore? TryAcquireMutex(string name)
        {
            bool createdNew = false;

            Semaphore? result = null;

            try
            {
                result = new Semaphore(/* initialCount */ 1, /* maximumCount */ 1, name, out _);
            }
            catch (Exception)
            {
                /////
                ///// The mutex could not be opened or created, so it can't be acquired.
                /////
                s_mutexCreationFailed = true;
                return result;
            }

            try
            {
                /////
                ///// The mutex is opened without initial ownership, so try to take ownership
                ///// without waiting; if someone else owns it we give up straight away.
                /////
                createdNew = result.WaitOne(0, false);
            }
            catch (AbandonedMutexException)
            {
                ///// if we get here then we're looking at a mutex where the program that owns it has exited without necessarily cleaning up the temporary folders
                ///// we don't try to delete the temporary folders in this method, so return the acquired mutex ownership
                createdNew = true;
            }
            catch (Exception)
            {
                /////
                ///// Any other error is a failure.
                /////
            }
            finally
            {
                if (!createdNew)
                {
                    if (result is not null)
                    {
                        result.Dispose();
                    }

                    result = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Acquires a temporary files folder unique to this application instance, guarded by a named <see cref="Semaphore" />
        /// that is held while the folder is in use. Falls back to the user's temporary folder if the folder can't be created.
        /// </summary>
        private static void AcquireUniqueTemporaryFilesDirectory()
        {
            lock (s_temporaryFilesDirectoryLock)
            {
                long candidateId = 1;

                while (true)
                {
                    /////
                    ///// Try to own the mutex for this candidate number.
                    ///// If it's already held by another application instance then we'll go around again.
                    /////
                    s_mutexCreationFailed = false;
                    s_temporaryFilesDirectoryMutex = TryAcquireMutex(CreateMutexName(candidateId));

                    if (s_temporaryFilesDirectoryMutex is null && s_mutexCreationFailed)
                    {
                        TemporaryFilesDirectory = s_userTemporaryDirectory;
                        return;
                    }

                    if (s_temporaryFilesDirectoryMutex is not null)
                    {
                        bool success = false;

                        try
                        {
                            /////
                            ///// The folder for this candidate is named after its number; only a folder that doesn't exist yet is used.
                            /////
                            string userTemporaryDirectory = CreateTemporaryDirectoryPath(candidateId);

                            if (!Directory.Exists(userTemporaryDirectory))
                            {
                                //// we've got the mutex and can create the folder, so we keep both and exit the loop
                                /////
                                try
                                {
                                    Directory.CreateDirectory(userTemporaryDirectory);
                                }
                                catch
                                {
                                    TemporaryFilesDirectory = s_userTemporaryDirectory;
                                    return;
                                }

                                TemporaryFilesDirectory = userTemporaryDirectory;
                                success = true;
                                return;
                            }
                        }
                        finally
                        {
                            /////
                            ///// if the folder could not be used we give up the mutex so we can try the next candidate
                            /////
                            if (!success)
                            {
                                s_temporaryFilesDirectoryMutex?.Release();
                                s_temporaryFilesDirectoryMutex?.Dispose();
                                s_temporaryFilesDirectoryMutex = null;
                            }
                        }
                    }

                    candidateId++;
                }
            }
        }
    }
}
