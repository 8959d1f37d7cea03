using System.Globalization;
using System.Xml.Linq;

namespace AtfxTools.RelationsAndAttributes
{
    public partial class AttributeChecker
    {
        /// <summary>
        /// Checks the values an element instance gives its declared attributes: numbers must read as the declared
        /// ODS data type, enumeration values must be names of the declared enumeration, strings must fit the
        /// declared length.
        /// </summary>
        private void CheckAttributesForElement(XElement elementInstance, List<string> instanceErrors, string elementName)
        {
            // Only attributes registered for this element that have a name are checked. Every
            // child with that local name is tested, so each repeated value is reported on its own.
            foreach (AttributeToCheck attribute in attributesToCheck.Where(a => a.ElementTypeToWhichThisRelationBelongs == elementName && a.Name != null))
            {
                foreach (XElement value in elementInstance.Elements().Where(c => c.Name.LocalName == attribute.Name))
                {
                    // An enumeration type takes precedence, and the data type is then not parsed.
                    // The length limit applies in both cases.
                    if (attribute.EnumType != null)
                    {
                        // Values are compared with the ATFX names of the members, not the C#
                        // member names.
                        bool isMember = Enum.GetValues(attribute.EnumType).Cast<Enum>().Any(member => AtfxHelper.GetAtfxName(member) == value.Value);
                        if (!isMember)
                        {
                            instanceErrors.Add($"The value {value.Value} of attribute {attribute.Name} of {elementName} is no member of the enumeration {AtfxHelper.GetAtfxNameForEnumType(attribute.EnumType)}.");
                        }
                    }
                    else if (attribute.DataType != null && !IsValidValue(attribute.DataType.Value, value.Value))
                    {
                        instanceErrors.Add($"The value {value.Value} of attribute {attribute.Name} of {elementName} is no {AtfxTypeConversion.ConvertOdsDataTypeToString(attribute.DataType.Value)}.");
                    }

                    if (attribute.Length != null && value.Value.Length > attribute.Length.Value)
                    {
                        instanceErrors.Add($"The value of attribute {attribute.Name} of {elementName} is longer than {attribute.Length.Value} characters.");
                    }
                }
            }
        }

        /// <summary>
        /// Long maps to a 32-bit int and LongLong to a 64-bit long. Integers allow surrounding
        /// white space and a leading sign. Reals also accept a decimal point and an exponent but no
        /// thousands separator, so "1,5" fails. Any other data type always passes.
        /// </summary>
        private static bool IsValidValue(OdsDataType dataType, string value)
        {
            const NumberStyles integer = NumberStyles.Integer;
            const NumberStyles real = NumberStyles.Float;
            CultureInfo culture = CultureInfo.InvariantCulture;
            return dataType switch
            {
                OdsDataType.Short => short.TryParse(value, integer, culture, out _),
                OdsDataType.Byte => byte.TryParse(value, integer, culture, out _),
                OdsDataType.Long => int.TryParse(value, integer, culture, out _),
                OdsDataType.LongLong => long.TryParse(value, integer, culture, out _),
                OdsDataType.Float => float.TryParse(value, real, culture, out _),
                OdsDataType.Double => double.TryParse(value, real, culture, out _),
                OdsDataType.Boolean => bool.TryParse(value, out _),
                _ => true,
            };
        }

        /// <summary>
        /// Takes the occurrences a based relation leaves open from its relation in the ODS base model.
        /// </summary>
        private static void CompleteOccurencesFromBaseModel(List<string> instanceErrors, string elementInstanceForErrorReporting, string baseElementType, RelationToCheck relationToCheck, ref int? minOccurs, ref string? maxOccurs)
        {
            // There is nothing to fill when both bounds are known, or when there is no base
            // relation to take them from.
            if ((minOccurs.HasValue && !string.IsNullOrEmpty(maxOccurs)) || !relationToCheck.IsBasedRelation)
            {
                return;
            }

            ModelRelation? baseRelation = BaseModelLoader.Relations.FirstOrDefault(r => r.GetElementName() == baseElementType && r.GetRelationName() == relationToCheck.BaseRelationName);
            if (baseRelation is null)
            {
                instanceErrors.Add($"The base relation {relationToCheck.BaseRelationName} of {elementInstanceForErrorReporting} is not in the base model element {baseElementType}.");
                return;
            }

            // Only missing values are taken, and an empty maxOccurs counts as missing. If the base
            // relation is not found, an error is recorded and both stay unchanged.
            minOccurs ??= baseRelation.GetMinOccurs();
            if (string.IsNullOrEmpty(maxOccurs))
            {
                maxOccurs = baseRelation.GetMaxOccurs();
            }
        }
    }
}
