/*
 * Turns element objects and their type definitions into the XElements written to an ATFX file.
 * Each subclass builds the XML for one instance. BuildElement passes that XML to the
 * AttributeChecker for validation against the attribute definitions, then asks the declarations
 * manager to declare the instance's runtime type if it has not been declared yet. The static
 * helpers build attribute ("a") and relation ("r") definition elements and register each one with
 * the AttributeChecker for later checking. Further helpers format doubles, booleans and id lists
 * as ODS strings.
 */
namespace AtfxTools.AtfxElements
{
    using AtfxTools;
    using AtfxTools.AtfxEnums;
    using AtfxTools.RelationsAndAttributes;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Xml.Linq;

    public abstract class ElementBase
    {
        /// <summary>
        /// Looks up the base-model entry that matches the owner's base type and the given base
        /// attribute name, then adds a child element only for each argument that is non-null. If
        /// obligatory is not passed, the status is taken from the base entry unless that entry is
        /// Mandatory. For example, a NotObligatory base entry with obligatory null yields an
        /// obligatory element of "False". The checker receives the caller's original obligatory
        /// value, not the effective one.
        /// </summary>
        public static XElement GetApplicationAttribute(string elementTypeToWhichThisRelationBelongs, AtfxDeclarationsManager declarationsManager, AttributeChecker attributeChecker, string name = null, string baseAttributeName = null, ObligatoryStatus? obligatory = null, int? length = null, OdsDataType? dataType = null, Type enumType = null)
        {
            MemberBinding binding = AtfxDeclarationsManager.FindDescriptorByElementName(elementTypeToWhichThisRelationBelongs);
            string ownerTypeName = binding != null ? binding.GetBaseName() : null;
            AttributeEntry foundAttributeDef = null;
            if (ownerTypeName != null && !string.IsNullOrEmpty(baseAttributeName))
            {
                // FirstOrDefault leaves foundAttributeDef null when nothing matches, and that
                // turns off both the inherited obligatory status and the conflict check below.
                foundAttributeDef = BaseModelLoader.Attributes.FirstOrDefault(entry => entry.GetElementType() == ownerTypeName && entry.GetBaseAttributeName() == baseAttributeName);
            }

            XElement attribute = NewXElement("a");

            if (name != null)
            {
                attribute.Add(NewXElement("name", name));
            }

            if (baseAttributeName != null)
            {
                attribute.Add(NewXElement("baseName", baseAttributeName));
            }

            if (dataType != null)
            {
                attribute.Add(NewXElement("dType", AtfxTypeConversion.ConvertOdsDataTypeToString(dataType.Value)));
            }

            ObligatoryStatus? effectiveObligatory = obligatory;

            // A Mandatory base status is not copied, so no obligatory element is written for it
            // unless the caller passes one.
            if (effectiveObligatory == null && foundAttributeDef != null && foundAttributeDef.GetObligatory() != ObligatoryStatus.Mandatory)
            {
                effectiveObligatory = foundAttributeDef.GetObligatory();
            }

            if (effectiveObligatory != null)
            {
                attribute.Add(NewXElement("obligatory", effectiveObligatory.Value == ObligatoryStatus.NotObligatory ? "False" : "True"));
            }

            // Asking for Mandatory on an attribute that the base model marks NotObligatory aborts
            // the write, and the partly built element is thrown away.
            if (obligatory == ObligatoryStatus.Mandatory && foundAttributeDef != null && foundAttributeDef.GetObligatory() == ObligatoryStatus.NotObligatory)
            {
                throw new AtfxWriterException("Could not 'Get' the application attribute which should be an obligatory one for '" + elementTypeToWhichThisRelationBelongs + "' since the declaration states that it should not be. Attribute name: " + name);
            }

            if (enumType != null)
            {
                // The enumeration is declared before it is referenced by its ATFX name, so the
                // referenced enum also gets a declaration.
                declarationsManager.GenerateEnumerationDeclaration(enumType);
                attribute.Add(NewXElement("enum", AtfxHelper.GetAtfxNameForEnumType(enumType)));
            }

            if (length != null)
            {
                attribute.Add(NewXElement("length", length.Value.ToString(CultureInfo.InvariantCulture)));
            }

            attributeChecker.AddAttributeToCheckLater(new AttributeToCheck(name, baseAttributeName, obligatory, length, dataType, enumType, elementTypeToWhichThisRelationBelongs));

            return attribute;
        }

        /// <summary>
        /// name, refTo and inverseRelationName must be non-null, or ArgumentNullException is
        /// thrown. The relation is queued for checking before the optional baseName, minOccurs and
        /// maxOccurs children are added.
        /// </summary>
        public static XElement GetRelationAttribute(string name, string refTo, string baseRelationName, int? minOccurs, string maxOccurs, string inverseRelationName, string elementTypeToWhichThisRelationBelongs, AttributeChecker attributeChecker)
        {
            ArgumentNullException.ThrowIfNull(name);

            XElement relation = NewXElement("r");

            ArgumentNullException.ThrowIfNull(refTo);

            relation.Add(NewXElement("name", name));

            relation.Add(NewXElement("refTo", refTo));

            ArgumentNullException.ThrowIfNull(inverseRelationName);

            attributeChecker.AddRelationAttributeToCheckLater(new RelationToCheck(name, refTo, baseRelationName, minOccurs, maxOccurs, inverseRelationName, elementTypeToWhichThisRelationBelongs));

            if (baseRelationName != null)
            {
                relation.Add(NewXElement("baseName", baseRelationName));
            }

            if (minOccurs != null)
            {
                relation.Add(NewXElement("minOccurs", minOccurs.Value));
            }

            if (maxOccurs != null)
            {
                // Any casing of "n" is normalised to lowercase: "N" becomes "n", while "5" stays
                // "5".
                relation.Add(NewXElement("maxOccurs", string.Equals(maxOccurs, "n", StringComparison.OrdinalIgnoreCase) ? "n" : maxOccurs));
            }

            if (inverseRelationName != null)
            {
                relation.Add(NewXElement("invRelName", inverseRelationName));
            }

            return relation;
        }

        /// <summary>
        /// Formats the value with a fixed number of decimals in the invariant culture, so it is
        /// rounded rather than truncated, and then trims trailing zeros and a dangling point. With
        /// the default of 8, 2.5 becomes "2.50000000" and then "2.5", and 3.0 becomes "3.00000000"
        /// and then "3".
        /// </summary>
        public static string FormatDoubleForXml(double value, int maxDecimalPlaces = 8)
        {
            string valueToReturn = value.ToString("F" + maxDecimalPlaces.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            int indexOfFirstDecimalPoint = valueToReturn.IndexOf('.');

            // No '.' is present when maxDecimalPlaces is 0 or the value is not finite, so the
            // formatted text is returned unchanged.
            if (indexOfFirstDecimalPoint > 0)
            {
                int endPosOfValueToStrip = valueToReturn.Length - 1;
                int currentPos = valueToReturn.Length - 1;

                while (currentPos > indexOfFirstDecimalPoint)
                {
                    if (valueToReturn[currentPos] != '0')
                    {
                        break;
                    }

                    endPosOfValueToStrip = currentPos - 1;
                    currentPos--;
                }

                // When every decimal digit was zero, the point itself is dropped as well.
                if (endPosOfValueToStrip == indexOfFirstDecimalPoint)
                {
                    endPosOfValueToStrip--;
                }

                valueToReturn = valueToReturn.Substring(0, endPosOfValueToStrip + 1);
            }

            return valueToReturn;
        }

        public abstract int Id { get; }

        /// <summary>
        /// The instance XML is validated against the attribute definitions for the runtime type
        /// first, and only after that is the element type declaration requested.
        /// </summary>
        internal XElement BuildElement(AtfxDeclarationsManager declarationsManager, AttributeChecker attributeChecker, List<string> alreadyDefinedApplicationElements)
        {
            Type instanceType = GetType();

            XElement instance = GetXmlForInstance();

            attributeChecker.CheckElementInstanceAgainstAttributeDefinitions(instance, declarationsManager, instanceType, alreadyDefinedApplicationElements);

            declarationsManager.GenerateApplicationElementDeclarationIfNotAlreadyDeclared(instanceType, attributeChecker);

            return instance;
        }

        protected static XElement NewXElement(string elementName, params object[] content) => AtfxHelper.NewXElement(elementName, content);

        protected static string BoolToOdsString(bool value) => value ? "True" : "False";

        /// <summary>
        /// Joins the ids with single spaces, so {3, 7, 12} gives "3 7 12". Null or empty input
        /// returns an empty string.
        /// </summary>
        protected static string GetSpaceDelimitedIdList(IEnumerable<int> ids)
        {
            StringBuilder idList = new StringBuilder();

            if (ids != null)
            {
                bool addedFirstId = false;

                foreach (int id in ids)
                {
                    if (addedFirstId)
                    {
                        idList.Append(' ');
                    }

                    idList.Append(id);
                    addedFirstId = true;
                }
            }

            return idList.ToString();
        }

        /// <summary>
        /// Returns the XML for one instance. BuildElement then validates it and triggers the type
        /// declaration.
        /// </summary>
        protected abstract XElement GetXmlForInstance();
    }
}
