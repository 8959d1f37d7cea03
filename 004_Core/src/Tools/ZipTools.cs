namespace QuavoRix
{
    using System;
    using System.Runtime.CompilerServices;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// Extension methods for Zip support via the SharpZipLib package.
    /// </summary>
    public static class ZipTools
    {
        /// <summary>
        /// An extension method that returns true if <see cref="ZipEntry.IsCrypted" /> is true.
        /// The method throws if the <paramref name="zipEntry"/> is <see langword="null" />. Returns false if <see cref="ZipEntry.IsCrypted" /> is false.
        /// </summary>
        /// <param name="zipEntry">
        /// The zipEntry to get the value from.
        /// </param>
        /// <returns>
        /// The value of <see cref="ZipEntry.IsCrypted" />, which can be set via <see cref="SetEncrypted"/>.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsEncrypted(this ZipEntry zipEntry)
        {
            // Extension methods can be invoked on a null reference. This check gives
            // ArgumentNullException instead of a NullReferenceException from the property access.
            ArgumentNullException.ThrowIfNull(zipEntry, nameof(zipEntry));

            return zipEntry.IsCrypted;
        }

        /// <summary>
        /// An extension method that sets the <see cref="ZipEntry.IsCrypted" /> flag.
        /// The method throws if the <paramref name="zipEntry"/> is <see langword="null" />.
        /// </summary>
        /// <param name="zipEntry">
        /// The zipEntry on which to assign the encryption state of the entry.
        /// </param>
        /// <param name="value">
        /// If <see langword="true" /> then we indicate that the data in <paramref name="zipEntry"/> is encrypted and will need decrypting after extraction with an appropriate password.
        /// </param>
        /// <remarks>
        /// We don't support encryption at the moment so this only really is used to indicate encrypted zip archives.
        /// </remarks>
        /// <returns>
        /// The <paramref name="zipEntry"/> that had its encryption value set and is ready for further calls/modification.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ZipEntry SetEncrypted(this ZipEntry zipEntry, bool value)
        {
            ArgumentNullException.ThrowIfNull(zipEntry, nameof(zipEntry));

            zipEntry.IsCrypted = value;
            // The same entry is returned so calls can be chained, e.g. new
            // ZipEntry(name).SetEncrypted(true).
            return zipEntry;
        }
    }
}
