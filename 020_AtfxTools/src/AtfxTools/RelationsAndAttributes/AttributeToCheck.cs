/*
 * A record describing one attribute to validate: its name, an optional base attribute name,
 * obligation, length, data type, enum type and owning element type. Whether it is a base or an
 * extended attribute depends only on BaseAttributeName being null or empty.
 * GetIsObligatoryInBaseElement answers obligation for base attributes by searching
 * BaseModelLoader.Attributes. The remaining members give value equality over the seven stored
 * properties, copying for with-expressions, text output and deconstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtfxTools.RelationsAndAttributes
{
    /// <summary>
    /// Class that represents an attribute (base or extended) that needs to be checked
    /// </summary>
    public record AttributeToCheck
    {
        /// <summary>
        /// Every argument may be null and is stored unchanged, with no validation.
        /// </summary>
        public AttributeToCheck(string? Name, string? BaseAttributeName,
                                ObligatoryStatus? Obligatory, int? Length, OdsDataType? DataType,
                                Type? EnumType, string? ElementTypeToWhichThisRelationBelongs)
        {
            this.Name = Name;
            this.BaseAttributeName = BaseAttributeName;
            this.Obligatory = Obligatory;
            this.Length = Length;
            this.DataType = DataType;
            this.EnumType = EnumType;
            this.ElementTypeToWhichThisRelationBelongs = ElementTypeToWhichThisRelationBelongs;
        }
        public string? Name { get; init; }
        public string? BaseAttributeName { get; init; }
        public ObligatoryStatus? Obligatory { get; init; } //Will not be used for base attributes!
        public int? Length { get; init; }
        public OdsDataType? DataType { get; init; }
        public Type? EnumType { get; init; }
        public string? ElementTypeToWhichThisRelationBelongs { get; init; }

        /// <summary>
        /// An empty string counts the same as null, so BaseAttributeName "" yields an extended
        /// attribute.
        /// </summary>
        public bool IsExtendedAttribute => string.IsNullOrEmpty(BaseAttributeName);

        /// <summary>
        /// Always the complement of IsExtendedAttribute, so exactly one of the two flags is true
        /// for any instance.
        /// </summary>
        public bool IsBasedAttribute => !IsExtendedAttribute;

        /// <summary>
        /// Method to get whether this attribute is obligatory in a base element
        /// </summary>
        /// <param name="baseElementType"></param>
        /// <returns></returns>
        public bool GetIsObligatoryInBaseElement(string baseElementType)
        {
            //If this attribute is not a base element attribute, return false
            if (!IsBasedAttribute)
                return false;

            //Otherwise, check the relations to see whether this attribute is obligatory indeed in the base element
            return BaseModelLoader.Attributes.Any(a => a.GetElementType() == baseElementType && a.GetBaseAttributeName() == BaseAttributeName && a.GetObligatory() == ObligatoryStatus.Obligatory);
        }

        /// <summary>
        /// Builds the body of the record's ToString output; the two computed flags are printed too,
        /// although they are not stored and take no part in equality.
        /// </summary>
        protected virtual bool PrintMembers(System.Text.StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException instead of overflowing the stack when
            // nested printing runs too deep.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
            builder.Append("Name = "); builder.Append(Name);
            builder.Append(", BaseAttributeName = "); builder.Append(BaseAttributeName);
            builder.Append(", Obligatory = "); builder.Append(Obligatory);
            builder.Append(", Length = "); builder.Append(Length);
            builder.Append(", DataType = "); builder.Append(DataType);
            builder.Append(", EnumType = "); builder.Append(EnumType);
            builder.Append(", ElementTypeToWhichThisRelationBelongs = "); builder.Append(ElementTypeToWhichThisRelationBelongs);
            builder.Append(", IsExtendedAttribute = "); builder.Append(IsExtendedAttribute);
            builder.Append(", IsBasedAttribute = "); builder.Append(IsBasedAttribute);
            return true;
        }

        /// <summary>
        /// Mixes EqualityContract and the same seven properties that Equals compares, each step
        /// multiplying by a fixed constant, so equal records always produce equal hash codes; the
        /// derived flags are left out because they follow from BaseAttributeName.
        /// </summary>
        public override int GetHashCode()
        {
            return ((((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BaseAttributeName)) * -1521134295 + EqualityComparer<ObligatoryStatus?>.Default.GetHashCode(Obligatory)) * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(Length)) * -1521134295 + EqualityComparer<OdsDataType?>.Default.GetHashCode(DataType)) * -1521134295 + EqualityComparer<Type>.Default.GetHashCode(EnumType)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ElementTypeToWhichThisRelationBelongs);
        }

        /// <summary>
        /// A reference match returns true at once; otherwise other must be non-null and have the
        /// same runtime contract, so a derived record never equals a plain AttributeToCheck, and
        /// strings compare ordinally and case-sensitively.
        /// </summary>
        public virtual bool Equals(AttributeToCheck? other)
        {
            return (object)this == other || ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(Name, other.Name) && EqualityComparer<string>.Default.Equals(BaseAttributeName, other.BaseAttributeName) && EqualityComparer<ObligatoryStatus?>.Default.Equals(Obligatory, other.Obligatory) && EqualityComparer<int?>.Default.Equals(Length, other.Length) && EqualityComparer<OdsDataType?>.Default.Equals(DataType, other.DataType) && EqualityComparer<Type>.Default.Equals(EnumType, other.EnumType) && EqualityComparer<string>.Default.Equals(ElementTypeToWhichThisRelationBelongs, other.ElementTypeToWhichThisRelationBelongs));
        }

        /// <summary>
        /// Used when cloning for a with-expression: every stored property is copied, and only the
        /// listed init properties are then replaced.
        /// </summary>
        protected AttributeToCheck(AttributeToCheck original)
        {
            Name = original.Name;
            BaseAttributeName = original.BaseAttributeName;
            Obligatory = original.Obligatory;
            Length = original.Length;
            DataType = original.DataType;
            EnumType = original.EnumType;
            ElementTypeToWhichThisRelationBelongs = original.ElementTypeToWhichThisRelationBelongs;
        }

        /// <summary>
        /// The outputs follow the constructor's parameter order, so positional patterns such as var
        /// (name, baseName, obligatory, length, type, enumType, owner) = attribute line up with the
        /// constructor arguments.
        /// </summary>
        public void Deconstruct(out string? Name, out string? BaseAttributeName, out ObligatoryStatus? Obligatory, out int? Length, out OdsDataType? DataType, out Type? EnumType, out string? ElementTypeToWhichThisRelationBelongs)
        {
            Name = this.Name;
            BaseAttributeName = this.BaseAttributeName;
            Obligatory = this.Obligatory;
            Length = this.Length;
            DataType = this.DataType;
            EnumType = this.EnumType;
            ElementTypeToWhichThisRelationBelongs = this.ElementTypeToWhichThisRelationBelongs;
        }
    }
}
