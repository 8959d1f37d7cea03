/*
 * Builds a NamedNode tree from a vehicle-type XML document, optionally pulling referenced
 * definitions from a second document to import from. The public LoadVehicleTypes overloads parse
 * the input, wrap the root element in a NamedNode and hand it to LoadData. LoadData walks the
 * element children in order and sends each, by name, to a helper that builds tree nodes. Those
 * helpers call back into LoadData, so nested elements and resolved references land under the right
 * parent node. The language to load is trimmed once and then passed down every level, where it
 * decides which language-marked values overwrite earlier ones.
 * ReplacePrivateSectionsWithImportSectionDirectives edits an XmlNode tree in place and is separate
 * from the loading path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Common;

namespace Velbebex.Automotive.VehicleTypeDefinitionTrees;

public static class VehicleTypesXmlReader
{
    /// <summary>
    /// Both streams are fully parsed before any tree building starts, so malformed XML makes
    /// XmlDocument.Load throw here rather than part-way through building the tree.
    /// </summary>
    public static NamedNode LoadVehicleTypes(Stream xmlToLoad, Stream? xmlToImportFrom = null, string languageToLoad = "en-US")
    {
        XmlDocument document = new XmlDocument();
        document.Load(xmlToLoad);

        XmlDocument? documentToImportFrom = null;
        if (xmlToImportFrom != null)
        {
            documentToImportFrom = new XmlDocument();
            documentToImportFrom.Load(xmlToImportFrom);
        }

        return LoadVehicleTypes(document, documentToImportFrom, languageToLoad);
    }

    /// <summary>
    /// The result node is named after the root element, and a document without a root yields a lone
    /// placeholder node with no children. Trimming the language here lets a value such as " de-DE "
    /// match a "de-DE" entry in LanguageListContains.
    /// </summary>
    public static NamedNode LoadVehicleTypes(XmlDocument xmlDocumentToLoad, XmlDocument? xmlDocumentToImportFrom = null, string languageToLoad = "en-US")
    {
        NamedNode resultType;

        XmlElement? documentRoot = xmlDocumentToLoad.DocumentElement;
        if (documentRoot == null)
        {
            resultType = new NamedNode("Unknown (no document element)");
        }
        else
        {
            resultType = new NamedNode(documentRoot.Name);
            LoadData(documentRoot, resultType, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad.Trim());
        }

        return resultType;
    }

    /// <summary>
    /// Logic to handle XML child nodes:
    ///   - Nodes with children (as opposed to just a "value in XML") are either:
    ///         * anything but a VehicleType: thses are turned into another NamedNode and LoadData is called recursively.
    ///         * vehicle types: the referenced definition is loaded from the document to import from.
    ///         * NamedDataElements: the referenced element is loaded into the parent.
    ///   - Other nodes just have values: these are transformed into a NodeWithValue.
    /// 
    /// </summary>
    private static void LoadData(XmlElement parentElement,
        NamedNode parent,
        XmlDocument xmlDocumentToLoad,
        XmlDocument? xmlDocumentToImportFrom,
        string languageToLoad)
    {
        XmlNode? currentNode = parentElement.FirstChild;
        while (currentNode != null)
        {
            if (currentNode is XmlElement currentNodeElement)
            {
                switch (currentNodeElement.Name)
                {
                    // Because of the when guard, a VehicleType element is resolved by reference
                    // only when an import document exists. Otherwise it falls through to default
                    // and is loaded like any other element.
                    case "VehicleType" when xmlDocumentToImportFrom != null:
                    {
                        LoadVehicleType(parent, xmlDocumentToImportFrom, languageToLoad, currentNodeElement);
                        currentNode = currentNode.NextSibling;
                        break;
                    }

                    case "NamedDataElement":
                    {
                        LoadNamedDataElement(parent, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad, currentNodeElement);
                        currentNode = currentNode.NextSibling;
                        break;
                    }

                    // Skipped
                    case "SourcingInformation":
                    {
                        currentNode = currentNode.NextSibling;
                        break;
                    }

                    default:
                    {
                        // An element with a language attribute never becomes a node of its own; at
                        // most it overwrites the value of an earlier element.
                        XmlAttribute? languageAttribute = currentNodeElement.Attributes["language"];
                        // See if the XML code requests replacing another form
                        if (languageAttribute != null)
                        {
                            LoadLanguageDependent(parent, languageToLoad, currentNodeElement, languageAttribute);
                            currentNode = currentNode.NextSibling;
                        }
                        else
                        {
                            // Check if the data is "simple" - values only, no attributes or child elements
                            bool hasChildren = currentNodeElement.HasChildElements() || (currentNodeElement.Attributes.Count > 0);
                            // Attributes count here too, so <Mass unit="kg">1200</Mass> takes the
                            // complex path while <Mass>1200</Mass> becomes a single NodeWithValue.
                            if (hasChildren)
                            {
                                LoadComplexXmlData(parent, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad, currentNodeElement);
                            }
                            else
                            {
                                LoadSimpleXmlData(parent, currentNodeElement);
                            }

                            currentNode = currentNode.NextSibling;
                        }

                        break;
                    }
                }
            }
            else
            {
                currentNode = currentNode.NextSibling;
            }
        }
    }

    private static void LoadSimpleXmlData(NamedNode currentNode, XmlElement currentNodeElement)
    {
        // Has only value data (and no attributes)
        NodeWithValue freeValue = new NodeWithValue(currentNodeElement.Name, currentNodeElement.InnerText);
        currentNode.AddChildNode(freeValue);
    }

    private static void LoadComplexXmlData(NamedNode currentNode,
        XmlDocument xmlDocumentToLoad,
        XmlDocument? xmlDocumentToImportFrom,
        string languageToLoad,
        XmlElement currentNodeElement)
    {
        // Attributes become NodeWithValue children ahead of the element children. A later
        // language-dependent child with the same name as an attribute can therefore overwrite that
        // attribute's value.
        NamedNode newNode = new NamedNode(currentNodeElement.Name);
        currentNode.AddChildNode(newNode);

        foreach (XmlAttribute att in currentNodeElement.Attributes)
        {
            NodeWithValue attribute = new NodeWithValue(att.Name, att.Value);
            newNode.AddChildNode(attribute);
        }

        LoadData(currentNodeElement, newNode, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
    }

    private static void LoadLanguageDependent(NamedNode currentNode,
        string languageToLoad,
        XmlElement currentNodeElement,
        XmlAttribute languageAttribute)
    {
        // A language-dependent entry must be plain text, so one with child elements is reported
        // and contributes nothing.
        if (currentNodeElement.HasChildElements())
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} has child elements.", throwException: true);
            return;
        }

        // If the attribute is present, and the attribute value lists the current language, replace whatever may have been added previously
        bool languageMatches = LanguageListContains(languageToLoad, languageAttribute.Value);
        // The search runs backward from the last child, so the most recent same-named value is the
        // one replaced. For example, with language de-DE, <Name>Car</Name> followed by <Name
        // language="de-DE fr-FR">Wagen</Name> leaves one Name node holding Wagen. Without a
        // language match, or without an earlier same-named value, nothing is added.
        if (languageMatches)
        {
            // Find last occurrence
            NamedNode? previousInstance = currentNode.LastChild;
            for (; previousInstance != null; previousInstance = previousInstance.PreviousSibling)
            {
                // Ignore anything but "value" instances
                if (previousInstance is NodeWithValue previousInstanceAsValue)
                {
                    // Found match
                    if (previousInstance.Name == currentNodeElement.Name)
                    {
                        previousInstanceAsValue.Value = currentNodeElement.InnerText;
                        break;
                    }
                }
            }
        }
    }

    private static void LoadNamedDataElement(NamedNode currentNode,
        XmlDocument xmlDocumentToLoad,
        XmlDocument? xmlDocumentToImportFrom,
        string languageToLoad,
        XmlElement currentNodeElement)
    {
        if (currentNodeElement.HasChildElements())
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} does not have any child elements.", throwException: true);
        }

        // GetAttribute returns an empty string for a missing attribute, so a missing reference
        // reaches the check below the same way as a blank one.
        string elementRef = currentNodeElement.GetAttribute("definitionRef");
        if (elementRef.IsEmpty())
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} does not have a definitionRef attribute.", throwException: true);
            return;
        }

        // The referenced definition's children are loaded straight into currentNode, so the
        // referencing element leaves no node of its own and the content appears inline. The same
        // definition can be expanded at several places.
        XmlElement? refElement = GetReferencedElement(xmlDocumentToLoad, elementRef);
        if (refElement is not null)
        {
            LoadData(refElement, currentNode, xmlDocumentToLoad, xmlDocumentToImportFrom, languageToLoad);
        }
        else
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} references {elementRef}, which does not exist.", throwException: true);
        }
    }

    private static void LoadVehicleType(NamedNode currentNode,
        XmlDocument xmlDocumentToImportFrom,
        string languageToLoad,
        XmlElement currentNodeElement)
    {
        if (currentNodeElement.HasChildElements())
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} does not have any child elements.", throwException: true);
        }

        // Resolve reference to VehicleTypeInformation element
        string vehicleTypeReference = currentNodeElement.GetAttribute("VehicleTypeDefinitionRef");
        if (vehicleTypeReference.IsEmpty())
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} does not have a VehicleTypeDefinitionRef attribute.", throwException: true);
            return;
        }

        XmlElement? vehicleTypeInformation = FindVehicleTypeInformation(xmlDocumentToImportFrom, vehicleTypeReference);
        if (vehicleTypeInformation != null)
        {
            // The import document is passed as both documents, so NamedDataElement references
            // inside the vehicle type definition resolve within the import document. The content
            // is merged into currentNode without a wrapping node.
            LoadData(vehicleTypeInformation, currentNode, xmlDocumentToImportFrom, xmlDocumentToImportFrom, languageToLoad);
        }
        else
        {
            Tracer.WriteWarning($"{currentNodeElement.Name} references VehicleType element {vehicleTypeReference}, which does not exist.", throwException: true);
        }
    }

    private static XmlElement? FindVehicleTypeInformation(XmlDocument document, string reference)
    {
        // Matches on the element name VehicleType and on an ID attribute equal to the reference,
        // compared as case-sensitive ordinal strings.
        return document.FindFirstChildElementWhere(i => (i.Name == "VehicleType") && (i.GetAttribute("ID") == reference), true);
    }

    private static XmlElement? GetReferencedElement(XmlDocument document, string reference)
    {
        // Both the referencing element and its definition are named NamedDataElement; they are
        // told apart by definitionRef versus ID.
        return document.FindFirstChildElementWhere(i => (i.Name == "NamedDataElement") && (i.GetAttribute("ID") == reference), true);
    }

    private static bool LanguageListContains(string languageToLoad, string languageList)
    {
        // Entries are separated by spaces only and compared ordinally, ignoring case. For example,
        // "en-us" against "de-DE  EN-US" splits into two entries (the empty one from the double
        // space is dropped) and matches the second.
        string[] languages = languageList.Split(AuxiliaryDefinitionsIdentifierSeparator, StringSplitOptions.RemoveEmptyEntries);
        foreach (string language in languages)
        {
            if (StringComparer.OrdinalIgnoreCase.Compare(languageToLoad, language.Trim()) == 0)
            {
                return true;
            }
        }

        return false;
    }

    private static readonly char[] AuxiliaryDefinitionsIdentifierSeparator = { ' ' };

    /// <summary>
    /// Replaces ImportFromAuxiliaryDocument elements found at any depth under parentNode with a new
    /// PrivateDefinitions element carrying the same DefinitionSectionIdentifier value. No other
    /// attributes or children of the replaced element are copied.
    /// </summary>
    public static void ReplacePrivateSectionsWithImportSectionDirectives(XmlNode parentNode)
    {
        List<XmlElement>? importSectionElements = null;
        foreach (XmlNode node in parentNode.ChildNodes)
        {
            if ((node is XmlElement nodeAsElement))
            {
                if (node.Name == "ImportFromAuxiliaryDocument")
                {
                    if (node.OwnerDocument != null)
                    {
                        // Matches are collected here and replaced after the loop, because
                        // replacing children while enumerating parentNode.ChildNodes would disturb
                        // that enumeration.
                        importSectionElements ??= new List<XmlElement>();
                        importSectionElements.Add(nodeAsElement);
                    }
                }
            }

            // Recursion is depth-first and runs before this level's replacements, so nested
            // elements are handled while the tree is still unchanged.
            if (node.ChildNodes.Count > 0)
            {
                ReplacePrivateSectionsWithImportSectionDirectives(node);
            }
        }

        if (importSectionElements != null)
        {
            foreach (XmlElement currentNodeElement in importSectionElements)
            {
                string? identifierToLoadFrom = currentNodeElement.GetAttribute("DefinitionSectionIdentifier");
                if (identifierToLoadFrom != null)
                {
                    XmlElement newNode = currentNodeElement.OwnerDocument.CreateElement("PrivateDefinitions");
                    parentNode.ReplaceChild(newNode, currentNodeElement);
                    newNode.SetAttribute("DefinitionSectionIdentifier", identifierToLoadFrom);
                }
                else
                {
                    parentNode.RemoveChild(currentNodeElement);
                }
            }
        }
    }
}
