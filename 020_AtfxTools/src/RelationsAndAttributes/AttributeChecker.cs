/*
 * Validates a model of element types, relations and attributes, registered through the two Add
 * methods, against declarations from AtfxDeclarationsManager and the base model in
 * BaseModelLoader. CheckAttributes runs the model-level pass. Each registered relation is checked
 * for a known owner type, a matching inverse relation and agreement with its base relation. Each
 * owning type is then checked for the base relations and attributes whose mandatory flag equals
 * its type's default, and all messages are written to a shared StringBuilder through AddError.
 * CheckElementInstanceAgainstAttributeDefinitions runs a separate pass over one XML element,
 * checking the counts and presence of its child elements, and reports to a caller-supplied list
 * instead. Both passes read the same registered lists, so registration should be complete before
 * either runs.
 */
using System.Text;
using System.Xml.Linq;

namespace AtfxTools.RelationsAndAttributes
{
    public partial class AttributeChecker
    {
        #region Events

        #endregion
        #region Fields

        /// <summary>
        /// Registered relations. The instance-level lookups by owner type and name take the first
        /// match, so a later duplicate entry is not consulted there.
        /// </summary>
        readonly List<RelationToCheck> relationsToCheck = new();
        readonly List<AttributeToCheck> attributesToCheck = new();
        RelationToCheck? previousRelationToCheck = null;
        /// <summary>
        /// Relation values are split on single spaces only, so a tab or newline stays inside one
        /// entry.
        /// </summary>
        static readonly char[] separator = new[] { ' ' };
        /// <summary>
        /// Holds messages from the model-level pass only; instance checks write to their own list
        /// and never touch this buffer or ErrorCount.
        /// </summary>
        readonly StringBuilder errors = new();
        int errorCount;

        #endregion
        #region Properties

        public string Errors => errors.ToString();
        /// <summary>
        /// True as soon as any text was written, including group headers.
        /// </summary>
        public bool ErrorsWereFound => errors.Length > 0;
        public int ErrorCount { get => errorCount; private set => errorCount = value; }
        

        #endregion
        #region Methods

        public void AddRelationAttributeToCheckLater(RelationToCheck relationToCheck)
        {
            relationsToCheck.Add(relationToCheck);
        }
        
        public void AddAttributeToCheckLater(AttributeToCheck attributeToCheckToCheck)
        {
            attributesToCheck.Add(attributeToCheckToCheck);
        }

        /// <summary>
        /// Returns each distinct RefTo value across all registered relations, so a target shared by
        /// several relations appears once.
        /// </summary>
        public string[] GetListOfAllElementsReferredToInRelations()
        {
            return relationsToCheck.Select(e => e.RefTo).Distinct().ToArray();
        }

        /// <summary>
        /// Clears earlier results first so the method can be run again on the same lists. The order
        /// is per-relation checks, then required relations per type, then required attributes. With
        /// two errors, a blank line and "2 errors were found." are appended and the method returns
        /// false; it returns true only when nothing was written.
        /// </summary>
        public bool CheckAttributes()
        {
            errors.Length = 0;
            ErrorCount = 0;

            foreach (var relationToCheck in relationsToCheck)
            {
                CheckRelation(relationToCheck);
            }
            CheckRelationsAmongstEachOther();
            CheckAttributesAmongstEachOther();

            if (ErrorCount > 0)
            {
                errors.AppendLine();
                errors.AppendLine(ErrorCount.ToString() + " errors were found.");
            }

            return ErrorsWereFound == false;
        }

        /// <summary>
        /// If elementClass has no descriptor, elementName and baseElementName are null and the
        /// later checks filter the registered lists by a null owner type. The steps run in a fixed
        /// order: child relations and their counts, then element attributes, then required
        /// attributes present as child elements.
        /// </summary>
        public void CheckElementInstanceAgainstAttributeDefinitions(XElement elementInstance, AtfxDeclarationsManager declarationsManager, Type elementClass, List<string> instanceErrors)
        {
            MemberBinding? elementDeclaration = AtfxDeclarationsManager.FindDescriptorByType(elementClass);
            string? elementName = elementDeclaration?.GetElementName();
            string? baseElementName = elementDeclaration?.GetBaseName();

            CheckChildElements(elementInstance, instanceErrors, elementName, baseElementName);
            CheckAttributesForElement(elementInstance, instanceErrors, elementName);
            CheckObligatoryAttributes(elementInstance, instanceErrors, elementName, baseElementName);
        }

        /// <summary>
        /// Union also removes duplicates, so a type that owns both relations and attributes is
        /// checked only once.
        /// </summary>
        private string[] GetEntityTypesToCheck()
        {
            IEnumerable<string> relationElementTypes = relationsToCheck.Select(e => e.ElementTypeToWhichThisRelationBelongs).Distinct();
            IEnumerable<string> attributeElementTypes = attributesToCheck.Select(e => e.ElementTypeToWhichThisRelationBelongs).Distinct();
            return relationElementTypes.Union(attributeElementTypes).ToArray();
        }

        private void CheckRelationsAmongstEachOther()
        {
            string[] EntityTypesToCheck = this.GetEntityTypesToCheck();
            foreach (string entityType in EntityTypesToCheck)
            {
                CheckRelationsForEntityType(entityType);
            }
        }

        /// <summary>
        /// entityType is mapped to its base name, and each base-model relation on that base type
        /// whose mandatory flag equals its type's default must be covered by a registered relation
        /// on entityType that names it as BaseRelationName. If entityType has no declaration,
        /// derivedType is null and only base relations with a null element name are considered.
        /// Errors carry no relation, so AddError groups them under an empty header.
        /// </summary>
        private void CheckRelationsForEntityType(string entityType)
        {
            string? derivedType = AtfxDeclarationsManager.FindDescriptorByElementName(entityType)?.GetBaseName();
            foreach (ModelRelation baseRelation in BaseModelLoader.Relations.Where(e => e.GetElementName() == derivedType && e.GetMandatoryFlag() == default))
            {
                if (relationsToCheck.Any(e => e.ElementTypeToWhichThisRelationBelongs == entityType && e.BaseRelationName == baseRelation.GetRelationName()))
                {
                    continue;
                }
                AddError(null, $"{entityType} does not have the mandatory relation {baseRelation.GetRelationName()}");
            }
        }

        private void CheckAttributesAmongstEachOther()
        {
            string[] EntityTypesToCheck = this.GetEntityTypesToCheck();
            foreach (string entityType in EntityTypesToCheck)
            {
                CheckAttributesForEntityType(entityType);
            }
        }


        /// <summary>
        /// Mirrors CheckRelationsForEntityType for attributes. A base attribute is satisfied by any
        /// registered attribute on entityType whose BaseAttributeName matches, regardless of its
        /// other settings.
        /// </summary>
        private void CheckAttributesForEntityType(string entityType)
        {
            string? derivedType = AtfxDeclarationsManager.FindDescriptorByElementName(entityType)?.GetBaseName();
            foreach (AttributeEntry baseAttribute in BaseModelLoader.Attributes.Where(e => e.GetElementType() == derivedType && e.GetMandatory() == default))
            {
                AttributeToCheck? attributeToCheck = attributesToCheck.FirstOrDefault(e => e.ElementTypeToWhichThisRelationBelongs == entityType && e.BaseAttributeName == baseAttribute.GetBaseAttributeName());
                if (attributeToCheck is not null)
                {
                    continue;
                }
                AddError(null, $"{entityType} does not have the attribute {baseAttribute.GetBaseAttributeName()}");
            }
        }

        /// <summary>
        /// An unknown owner type ends the check after one error. The inverse check runs only when
        /// RefTo resolves to a declaration. An unresolvable RefTo is reported only by the
        /// base-relation step, and only when BaseRelationName is set.
        /// </summary>
        private void CheckRelation(RelationToCheck relationNameToCheck)
        {
            var elementDeclaration = AtfxDeclarationsManager.FindDescriptorByElementName(relationNameToCheck.ElementTypeToWhichThisRelationBelongs);
            if (elementDeclaration == null)
            {
                AddError(relationNameToCheck, @"Invalid element type " + relationNameToCheck.ElementTypeToWhichThisRelationBelongs);
                return;
            }
            if (IsValidRelationReferenceToACertainElementType(relationNameToCheck))
            {
                CheckInverseRelation(relationNameToCheck);
            }
            if (relationNameToCheck.BaseRelationName != null)
            {
                CheckRelationNameOfBaseElement(relationNameToCheck, elementDeclaration);
            }
        }

        /// <summary>
        /// Both sides are compared by base name. For example, if the owner's base name is X and the
        /// base model has relation R on X with targets A and B, a RefTo whose declaration has base
        /// name C produces the mismatch error. If RefTo's base name is A or B, the check passes.
        /// </summary>
        private void CheckRelationNameOfBaseElement(RelationToCheck relationNameToCheck, MemberBinding elementDeclaration)
        {
            List<ModelRelation> relations = BaseModelLoader.Relations;
            string elementName = elementDeclaration.GetBaseName();
            string baseRelationName = relationNameToCheck.BaseRelationName;
            ModelRelation? specificRelation = relations.FirstOrDefault(e => e.GetElementName() == elementName && e.GetRelationName() == baseRelationName);
            if (specificRelation is null)
            {
                NotifyInexistentRelationName(relationNameToCheck, elementDeclaration, relations, elementName, baseRelationName);
                return;
            }
            MemberBinding? refToDeclaration = AtfxDeclarationsManager.FindDescriptorByElementName(relationNameToCheck.RefTo);
            if (refToDeclaration is null)
            {
                AddError(relationNameToCheck, @"Invalid element type referred to: " + relationNameToCheck.RefTo);
                return;
            }
            string refTo = refToDeclaration.GetBaseName();
            if (specificRelation.GetRefTargets().Contains(refTo))
            {
                return;
            }
            NotifyInvalidElementTypeToWhichBaseRelationRefers(relationNameToCheck, elementDeclaration, specificRelation, refTo, baseRelationName);
        }

        /// <summary>
        /// The single-target message names the one allowed target, while several targets are listed
        /// joined with '|'. Both messages show the declared RefTo next to its base name.
        /// </summary>
        private void NotifyInvalidElementTypeToWhichBaseRelationRefers(RelationToCheck relationNameToCheck, MemberBinding elementDeclaration, ModelRelation specificRelation, string refTo, string baseRelationName)
        {
            if (specificRelation.GetRefTargets().Length == 1)
            {
                AddError(relationNameToCheck, $"Relation refers to {relationNameToCheck.RefTo} (renamed to {refTo}), whereas on {elementDeclaration.GetBaseName()} the relation {baseRelationName} defined in legacy atfx references {specificRelation.GetRefTargets()[0]}.");
                return;
            }
            AddError(relationNameToCheck, $"Relation refers to {relationNameToCheck.RefTo} (renamed to {refTo}), whereas on {elementDeclaration.GetBaseName()} the relation {baseRelationName} defined in legacy atfx references one of {String.Join('|', specificRelation.GetRefTargets())}.");
        }

        /// <summary>
        /// Separates a relation name missing on a known base element type from a base element type
        /// that the base model does not contain at all.
        /// </summary>
        private void NotifyInexistentRelationName(RelationToCheck relationNameToCheck, MemberBinding elementDeclaration, List<ModelRelation> relations, string elementName, string baseRelationName)
        {
            if (relations.Any(e => e.GetElementName() == elementName))
            {
                AddError(relationNameToCheck,
                        $"Inexistent relation name {baseRelationName} on element type {elementDeclaration.GetBaseName()}.");
                return;
            }
            AddError(relationNameToCheck,
                    $"The {typeof(BaseModelLoader).Name} does not contain the element type {elementName}.");
        }

        /// <summary>
        /// The inverse must be a registered relation owned by RefTo whose RelationName equals this
        /// relation's InverseRelationName. Whether that inverse points back to this owner is not
        /// checked.
        /// </summary>
        private void CheckInverseRelation(RelationToCheck relationNameToCheck)
        {
            if (relationsToCheck.Any(r => relationNameToCheck.RefTo == r.ElementTypeToWhichThisRelationBelongs && relationNameToCheck.InverseRelationName == r.RelationName) == false)
            {
                AddError(
                    relationNameToCheck,
                    $"The inverse relation {relationNameToCheck.InverseRelationName} is not defined on {relationNameToCheck.RefTo}.");
            }
        }

        private static bool IsValidRelationReferenceToACertainElementType(RelationToCheck relationNameToCheck)
        {
            return AtfxDeclarationsManager.FindDescriptorByElementName(relationNameToCheck.RefTo) is not null;
        }

        /// <summary>
        /// For example, a value of "a b b" gives three entries with only two distinct, so the
        /// duplicate error is added. The count of 3, duplicates included, is then used for both the
        /// minimum and the maximum check.
        /// </summary>
        private static void CheckOccurences(List<string> instanceErrors, string elementInstanceForErrorReporting, string baseElementType, XElement elementInstance, RelationToCheck relationToCheckOnAttributeValue)
        {
            string[] valueSplitted = elementInstance.Value.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            if (valueSplitted.Distinct().Count() != valueSplitted.Length)
            {
                instanceErrors.Add($"The relation {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName} has twice the same element/reference.");
            }
            int? minOccurs = relationToCheckOnAttributeValue.MinOccurs;
            string? maxOccurs = relationToCheckOnAttributeValue.MaxOccurs;

            // The bounds start from the relation's own values and are passed by reference so the
            // base model can fill in the missing ones before the checks. A bound that is still
            // missing is reported by the corresponding check.
            CompleteOccurencesFromBaseModel(instanceErrors, elementInstanceForErrorReporting, baseElementType, relationToCheckOnAttributeValue, ref minOccurs, ref maxOccurs);
            CheckMaxOccurs(instanceErrors, elementInstanceForErrorReporting, relationToCheckOnAttributeValue, maxOccurs, valueSplitted.Length);
            CheckMinOccurs(instanceErrors, elementInstanceForErrorReporting, relationToCheckOnAttributeValue, minOccurs, valueSplitted.Length);
        }

        /// <summary>
        /// A value of "n" in any case, with surrounding spaces allowed, means unbounded. Any other
        /// value must parse as an int. For example, "2" with three entries adds an error, while "n"
        /// never does because it does not parse and so skips the count comparison.
        /// </summary>
        private static void CheckMaxOccurs(List<string> instanceErrors, string elementInstanceForErrorReporting, RelationToCheck relationToCheckOnAttributeValue, string? value, int numberOfValues)
        {
            if (string.IsNullOrEmpty(value))
            {
                instanceErrors.Add($"Could not find max occurs value for attribute {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName}");
                return;
            }

            bool maxOccursMeansNoLimit = value.Trim().Equals("n", StringComparison.OrdinalIgnoreCase);

            bool valueCanBeParsedAsNumericalValue = int.TryParse(value, out int maxOccursAsNumericalValue);

            if (maxOccursMeansNoLimit == false)
            {
                if (valueCanBeParsedAsNumericalValue == false)
                {
                    instanceErrors.Add($"Could not parse the max occurs value of attribute {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName}");
                    return;
                }
            }

            if (valueCanBeParsedAsNumericalValue && numberOfValues > maxOccursAsNumericalValue)
            {
                instanceErrors.Add($"There are more elements/ids than allowed in relation {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName}");
            }
        }

        /// <summary>
        /// An element with empty text yields zero entries, so a minimum of 1 then adds the "fewer"
        /// error.
        /// </summary>
        private static void CheckMinOccurs(List<string> instanceErrors, string elementInstanceForErrorReporting, RelationToCheck relationToCheckOnAttributeValue, int? minOccurs, int numberOfValues)
        {
            if (minOccurs.HasValue == false)
            {
                instanceErrors.Add($"Could not find min occurs value for attribute {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName}");
                return;
            }

            if (numberOfValues < minOccurs.Value)
            {
                instanceErrors.Add($"There are fewer elements/ids than required in relation {elementInstanceForErrorReporting} of {relationToCheckOnAttributeValue.RelationName}");
            }
        }

        /// <summary>
        /// Each required name that is missing adds its own error. The id parameter is used only in
        /// the message text, and callers pass the element type name there.
        /// </summary>
        private static void CheckElementsForWhichNoRelationsAreDefined(XElement rel_element_instance, string[] relationAttributesOnRelElement, string relationAttributeIdToCheckValueAgainst, List<string> instanceErrors)
        {
            foreach (string relationAttributeOnRelElement in relationAttributesOnRelElement)
            {
                if (ChildElementExistsWithName(relationAttributeOnRelElement, rel_element_instance) == false)
                {
                    instanceErrors.Add($"Element with id {relationAttributeIdToCheckValueAgainst} should have child element {relationAttributeOnRelElement}, but does not.");
                }

            }
        }

        private static bool ChildElementExistsWithName(string relationAttributeOnRelElement, XElement rel_element_instance)
        {
            // Only direct children are searched, and names are compared by local name, so
            // namespaces are ignored.
            return rel_element_instance.Elements().Any(e => e.Name.LocalName == relationAttributeOnRelElement);
        }

        /// <summary>
        /// Children that match no registered relation are skipped here. Whether each required
        /// relation is present at all is checked afterwards by CheckMandatoryRelations.
        /// </summary>
        private void CheckChildElements(XElement e, List<string> instanceErrors, string elementNameOnWhichCheckIsDone, string baseElementName)
        {
            foreach (XElement childElement in e.Elements())
            {
                Check(instanceErrors, elementNameOnWhichCheckIsDone, baseElementName, childElement);
            }

            CheckMandatoryRelations(e, instanceErrors, elementNameOnWhichCheckIsDone, baseElementName);
        }

        private void Check(List<string> instanceErrors, string elementNameOnWhichCheckIsDone, string baseElementName, XElement childElement)
        {
            // Matches on the owner type and the child's local name, using the first registered
            // relation that fits.
            RelationToCheck? relationToCheck = relationsToCheck.FirstOrDefault(r => r.ElementTypeToWhichThisRelationBelongs == elementNameOnWhichCheckIsDone && childElement.Name.LocalName == r.RelationName);
            if (relationToCheck is not null)
            {
                CheckOccurences(instanceErrors, elementNameOnWhichCheckIsDone, baseElementName, childElement, relationToCheck);
            }
        }

        /// <summary>
        /// Checks presence only, since counts are handled through Check. A missing MinOccurs on a
        /// based relation is taken from the base model. If it is still null, the lifted comparison
        /// "minOccurs &gt; 0" is false and no error is added. With a minimum of 1 and no child of
        /// that name, the error is added.
        /// </summary>
        private void CheckMandatoryRelations(XElement e, List<string> instanceErrors, string elementNameOnWhichCheckIsDone, string baseElementName)
        {
            XElement[] childElements = e.Elements().ToArray();
            foreach (RelationToCheck relationToCheck in relationsToCheck.Where(r => r.ElementTypeToWhichThisRelationBelongs == elementNameOnWhichCheckIsDone))
            {
                int? minOccurs = relationToCheck.MinOccurs;
                if (minOccurs.HasValue == false && relationToCheck.IsBasedRelation)
                {
                    ModelRelation? baseRelation = BaseModelLoader.Relations.FirstOrDefault(r => r.GetElementName() == baseElementName && r.GetRelationName() == relationToCheck.BaseRelationName);
                    if (baseRelation is not null)
                    {
                        minOccurs = baseRelation.GetMinOccurs();
                    }
                }

                if (minOccurs > 0 && childElements.Any(c => c.Name.LocalName == relationToCheck.RelationName) == false)
                {
                    instanceErrors.Add($"The element {elementNameOnWhichCheckIsDone} should contain the relation {relationToCheck.RelationName}, but does not.");
                }
            }
        }

        /// <summary>
        /// Extended attributes are required when Obligatory has a value equal to its type's
        /// default. Based attributes with no Obligatory value defer to the base element's
        /// definition. Both groups are checked only for a child element with the attribute's name.
        /// </summary>
        private void CheckObligatoryAttributes(XElement e, List<string> instanceErrors, string elementType, string baseElementName)
        {
            string[] obligatoryExtendedAttributes = attributesToCheck
                .Where(a => a.ElementTypeToWhichThisRelationBelongs == elementType && a.Obligatory.HasValue && a.Obligatory.Value == default && a.IsExtendedAttribute)
                .Select(a => a.Name)
                .ToArray();
            CheckElementsForWhichNoRelationsAreDefined(e, obligatoryExtendedAttributes, elementType, instanceErrors);

            string[] obligatoryBaseAttributes = attributesToCheck
                .Where(a => a.ElementTypeToWhichThisRelationBelongs == elementType && a.Obligatory.HasValue == false && a.IsBasedAttribute && a.GetIsObligatoryInBaseElement(baseElementName))
                .Select(a => a.Name)
                .ToArray();
            CheckElementsForWhichNoRelationsAreDefined(e, obligatoryBaseAttributes, elementType, instanceErrors);
        }


        /// <summary>
        /// A header is written whenever the relation differs from the previous one, so consecutive
        /// errors for one relation share a header. An error with a null relation following a
        /// relation-specific one gets a header with empty fields. The next relation-specific error
        /// after a null group is preceded by a blank line. When the owner type resolves, a second
        /// header line with its base name follows.
        /// </summary>
        private void AddError(RelationToCheck? relationNameToCheck, string errorMessage)
        {
            if (relationNameToCheck != previousRelationToCheck)
            {
                if (previousRelationToCheck == null && errors.Length > 0)
                {
                    errors.AppendLine();
                }
                errors.AppendLine(@"Checking relation/attribute on " + relationNameToCheck?.ElementTypeToWhichThisRelationBelongs + ", content: " + relationNameToCheck?.RelationName + @":");
                previousRelationToCheck = relationNameToCheck;
                MemberBinding? elementDeclaration = relationNameToCheck is not null ? AtfxDeclarationsManager.FindDescriptorByElementName(relationNameToCheck.ElementTypeToWhichThisRelationBelongs) : null;
                if (elementDeclaration != null)
                {
                    errors.AppendLine(@"Checking relation on " + relationNameToCheck!.ElementTypeToWhichThisRelationBelongs + " (renamed to " + elementDeclaration.GetBaseName() + ", content: ");
                }
            }
            errors.AppendLine(@"    " + errorMessage);
            // Counts messages, not relations, so one relation with three problems adds 3.
            ErrorCount = errorCount + 1;
        }


        #endregion
        #region Functions

        #endregion
    }
}
