/*
 * Marks an enum type or a field with its name in an ATFX file; one per target, not inherited.
 */
using System;

namespace AtfxTools;

[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public class AtfxNameAttribute : Attribute
{
    private readonly string _nameInAtfxFile;

    public AtfxNameAttribute(string nameInAtfxFile)
    {
        _nameInAtfxFile = nameInAtfxFile;
    }

    public string NameInAtfxFile => _nameInAtfxFile;
}
