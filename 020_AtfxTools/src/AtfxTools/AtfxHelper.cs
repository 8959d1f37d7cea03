/*
 * Builds elements in the ODS namespace and turns enums marked with AtfxNameAttribute into ATFX
 * names, which GetEnumerationDefinition combines into an ENUMERATION_DEFINITION element holding
 * one ENUM child per value. Missing names raise AtfxWriterException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Velbebex.Collections.Generic;

namespace AtfxTools;

public static class AtfxHelper
{
    /// <summary>XML namespace for ATFX.</summary>
    public static readonly XNamespace OdsNamespace = "http://www.asam.net/ods";

    public static XElement NewXElement(string elementName, params object[] content)
    {
        var filteredContent = content.WhereNotNull().ToArray();
        return new XElement(OdsNamespace + elementName, filteredContent);
    }

    public static string GetAtfxName(this Enum e)
    {
        // Looks up the field named by ToString; an undefined numeric value or a combination of
        // flags has no such field, so it falls through to the exception.
        var member = e.GetType().GetMember(e.ToString()).FirstOrDefault();
        if (member != null)
        {
            var nameAttribute = member.GetCustomAttributes<AtfxNameAttribute>().OfType<AtfxNameAttribute>().FirstOrDefault();
            if (nameAttribute != null)
            {
                return nameAttribute.NameInAtfxFile;
            }
        }

        throw new AtfxWriterException("Internal error. Cannot create ATFX name for: " + e);
    }

    public static string GetAtfxNameForEnumType(Type enumType)
    {
        var nameAttribute = enumType.GetCustomAttributes<AtfxNameAttribute>().OfType<AtfxNameAttribute>().FirstOrDefault();
        if (nameAttribute != null)
        {
            return nameAttribute.NameInAtfxFile;
        }

        throw new AtfxWriterException("Internal error. Cannot obtain ATFX name for enumeration definition for data type: " + enumType.Name);
    }

    public static XElement GetEnumerationDefinition(Type enumType)
    {
        string? atfxName;
        XElement? ee;

        // The NAME child comes first, then ENUM children in the order Enum.GetValues returns,
        // which sorts by the values' unsigned magnitude.
        XElement definition = NewXElement("ENUMERATION_DEFINITION", NewXElement("NAME", GetAtfxNameForEnumType(enumType)));

        foreach (var enumValue in Enum.GetValues(enumType))
        {
            atfxName = GetAtfxName((Enum)enumValue);
            ee = NewXElement("ENUM",
                NewXElement("NAME", atfxName),
                NewXElement("NUMERICAL_VALUE", (int)enumValue)
            );

            definition.Add(ee);
        }

        return definition;
    }
}
