/*
 * Exception for loaded content whose file version is unsupported; callers can use the default
 * localized resource message or pass their own text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelnoZa.Common.Loading;

public class FileVersionNotSupportedException : Exception {
    public FileVersionNotSupportedException()
        : base(Properties.Resources.FileVersionNotSupportedException_FileVersionNotSupportedException_This_file_version_is_not_supported__Please_contact_Velbebex_Technology_Ltd_to_upgrade_this_file_to_a_compatible_version_) { }

    public FileVersionNotSupportedException(string message)
        : base(message) { }
}
