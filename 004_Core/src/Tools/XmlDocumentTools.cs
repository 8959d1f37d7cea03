namespace QuavoRix
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Helper extensions for the <see cref="XmlNode" /> API.
    /// </summary>
    public static class XmlDocumentTools
    {
        /// <summary>
        /// Searches the items in the <see cref="XmlNode.ChildNodes" /> collection for the first node that satisfies the predicate.
        /// </summary>
        /// <param name="parentNode">
        /// Parent node whose <see cref="XmlNode.ChildNodes" /> will be enumerated.
        /// </param>
        /// <param name="matchFunction">
        /// The predicate that a node must satisfy to be returned.
        /// </param>
        /// <param name="recursive">
        /// If <see langword="true" /> then we'll search all <see cref="XmlNode.ChildNodes" /> recursively; if <see langword="false" /> break after enumerating the immediate child nodes.
        /// </param>
        /// <returns>
        /// The first XmlNode that satisfies matchFunction, or null if no matching node is found.
        /// </returns>
        /// <remarks>
        /// For the XmlElement version of this method, <see cref="XmlDocumentTools.FindFirstChildElementWhere(XmlNode, Func{XmlElement, bool}, bool)"/> - where you
        /// can be more specific about node types - that method is recommended for efficiency reasons.
        /// </remarks>
        public static XmlNode? FindFirstChildNodeWhere(this XmlNode parentNode, Func<XmlNode, bool> matchFunction, bool recursive)
        {
            XmlNode? result;
            ArgumentNullException.ThrowIfNull(parentNode, "parentNode");

            result = null;
            ArgumentNullException.ThrowIfNull(matchFunction, nameof(matchFunction));

            // The search is depth-first in document order. A non-matching child's whole subtree is
            // searched before its next sibling, and a matching child's descendants are never
            // visited. With recursive false, only direct children are tested.
            foreach (XmlNode child in parentNode.ChildNodes)
            {
                if (matchFunction(child))
                {
                    result = child;
                    break;
                }
                else
                {
                    if (recursive)
                    {
                        // If the subtree has no match, result is null again, so a later sibling
                        // can still match.
                        result = child.FindFirstChildNodeWhere(matchFunction, true);

                        if (result is not null)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Searches the items in the <see cref="XmlNode.ChildNodes" /> collection for the first XmlElement that satisfies the predicate.
        /// </summary>
        /// <param name="parentNode">
        /// Parent node whose <see cref="XmlNode.ChildNodes" /> will be enumerated.
        /// </param>
        /// <param name="matchFunction">
        /// The predicate that a node must satisfy to be returned.
        /// </param>
        /// <param name="recursive">
        /// If <see langword="true" /> then we'll search all <see cref="XmlNode.ChildNodes" /> recursively; if <see langword="false" /> break after enumerating the immediate child nodes.
        /// </param>
        /// <returns>
        /// The first XmlElement that satisfies matchFunction, or null if no matching node is found.
        /// </returns>
        public static XmlElement? FindFirstChildElementWhere(this XmlNode parentNode, Func<XmlElement, bool> matchFunction, bool recursive)
        {
            // Non-element nodes such as text and comments are never passed to matchFunction, but
            // they are still descended through when recursive is true. The cast cannot fail
            // because the predicate only accepts XmlElement nodes.
            return (XmlElement?)parentNode.FindFirstChildNodeWhere((e) => e is XmlElement xmlElement && matchFunction(xmlElement), recursive);
        }

        /// <summary>
        /// Returns if the given XML element has child elements.
        /// </summary>
        /// <param name="node">
        /// The node to check whether it had child elements.
        /// </param>
        /// <returns>
        /// True if there are child <see cref="XmlElement" />s contained within the element, otherwise false.
        /// </returns>
        public static bool HasChildElements(this XmlNode node)
        {
            ArgumentNullException.ThrowIfNull(node, nameof(node));

            // Only direct children count, and text or comment children do not; <a>text</a> gives
            // false.
            return node.ChildNodes.OfType<XmlElement>().Any();
        }

        /// <summary>
        /// Returns if an XML node exists with the node path given.
        /// </summary>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// XPath value to check existance of.
        /// </param>
        /// <returns>
        /// If an XML node exists at the path specified.
        /// </returns>
        public static bool NodeExists(this XmlNode node, string path)
        {
            // A null node gives false instead of throwing. An invalid XPath still throws.
            return (node != null ? node.SelectSingleNode(path) : null) != null;
        }

        /// <summary>
        /// Reads the InnerText of a given XML node in the XmlNode as the given type T.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the element to read.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <returns>
        /// If it is found, the InnerText of the XML element read as type T; otherwise default(T).
        /// </returns>
        public static T? ReadElement<T>(this XmlNode node, string path)
            where T : class, IConvertible
        {
            XmlNode? n = node?.SelectSingleNode(path);

            if (n is not null && Type.GetTypeCode(typeof(T)) == System.TypeCode.Boolean)
            {
                n.InnerText = n.InnerText.Replace('0', 'f');
            }

            // Missing or empty text returns null, the default of a reference type. For T = string
            // the text comes back unchanged.
            if ((n is not null) && (!string.IsNullOrEmpty(n.InnerText)))
            {
                return (T)System.Convert.ChangeType(n.InnerText, typeof(T), CultureInfo.InvariantCulture);
            }

            return default(T)!;
        }

        /// <summary>
        /// Reads the InnerText of a given XML node in the XmlNode as the given type T.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the element to read.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <param name="defaultValue">
        /// Specified default value to return if the XML node isn't found.
        /// </param>
        /// <returns>
        /// If it is found, the InnerText of the XML element read as type T; otherwise the supplied defaultValue.
        /// </returns>
        public static T ReadElement<T>(this XmlNode node, string path, T defaultValue)
            where T : struct, IConvertible
        {
            XmlNode? n = node?.SelectSingleNode(path);
            string? text = n?.InnerText;

            if (text is not null && Type.GetTypeCode(typeof(T)) == System.TypeCode.Boolean)
            {
                // Convert.ToBoolean accepts only "True" or "False" in any case, so "0" is mapped
                // to False. "1" is not mapped and throws FormatException.
                text = text == "0" ? bool.FalseString : text;
            }

            // A missing node or empty text returns defaultValue, but text that doesn't convert
            // throws. Parsing uses the invariant culture, so "1.5" reads as 1.5 for a double.
            if ((n is not null) && (!string.IsNullOrEmpty(text)))
            {
                return (T)System.Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the value of a given XML node as a specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of attribute value.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// Name of attribute as an XPath value.
        /// </param>
        /// <param name="defaultValue">
        /// Specified default value to return if the XML node isn't found.
        /// </param>
        /// <returns>
        /// If found, the value of the node read as type T; otherwise the supplied defaultValue.
        /// </returns>
        public static T ReadAttribute<T>(this XmlNode node, string path, T defaultValue)
        {
            // path is used as an attribute name, not an XPath, so only attributes directly on node
            // are found. node must not be null.
            if (node.Attributes != null)
            {
                XmlAttribute? childAttribute = node.Attributes[path];

                if (childAttribute != null)
                {
                    // A present but empty attribute is converted rather than defaulted, so for a
                    // numeric T the value "" throws FormatException.
                    return (T)System.Convert.ChangeType(childAttribute.Value, typeof(T), CultureInfo.InvariantCulture);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the InnerText of a given XML node as an enumeration value. Uses the <see cref="XmlEnumAttribute" /> for text to value matching. If no match, try to read match using the enumeration value name (case insensitive).
        /// </summary>
        /// <typeparam name="T">
        /// The type of the enumeration to read.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <param name="defaultValue">
        /// Specified default value to return if the XML node isn't found or no match is found.
        /// </param>
        /// <returns>
        /// If a match is found, the InnerText of the XML element read as type T; otherwise the supplied defaultValue.
        /// </returns>
        public static T ReadElementAsEnum<T>(this XmlNode node, string path, T defaultValue)
            where T : struct, Enum
        {
            XmlNode? n = node?.SelectSingleNode(path);

            if (string.IsNullOrEmpty(n?.InnerText))
            {
                return defaultValue;
            }

            // n is non-null here, because the check above only passes when n?.InnerText has text.
            string val = n.InnerText;

            // use XmlEnumAttribute if provided...
            foreach (T enumCandidate in Enum.GetValues<T>())
            {
                // XmlEnumAttribute names are compared exactly, including case, and take precedence
                // over member names.
                XmlEnumAttribute? attrib = enumCandidate.GetAttributeOfType<XmlEnumAttribute>();

                if (attrib != null)
                {
                    if (attrib.Name == val)
                    {
                        return enumCandidate;
                    }
                }
            }

            // if we have a match (case-insensitve) for the enum member value name in the supplied string then use this value
            if (Enum.TryParse(val, true, out T converted))
            {
                // This value comes from a case-insensitive parse that also accepts numbers. For
                // example, "2" yields the value 2 even if no member has it.
                return converted;
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the value of a given XML attribute as an enumeration value.
        /// Uses the <see cref="XmlEnumAttribute"/> for attribute value to enum value matching.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the enumeration to read.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="path">
        /// The node path to the attribute to read.
        /// </param>
        /// <param name="defaultValue">
        /// Specified default value to return if the XML node isn't found or no match is found.
        /// </param>
        /// <returns>
        /// If a match is found, the attribute value read as type T; otherwise the supplied defaultValue.
        /// </returns>
        public static T ReadAttributeAsEnum<T>(this XmlNode node, string path, T defaultValue)
            where T : struct, Enum
        {
            if (node.Attributes != null)
            {
                XmlAttribute? childAttribute = node.Attributes[path];

                // The matching order is the same as in ReadElementAsEnum. An attribute that
                // matches nothing gives defaultValue.
                if (childAttribute != null)
                {
                    // use XmlEnumAttribute if provided...
                    foreach (T enumCandidate in Enum.GetValues<T>())
                    {
                        XmlEnumAttribute? attrib = enumCandidate.GetAttributeOfType<XmlEnumAttribute>();

                        if (attrib != null)
                        {
                            if (attrib.Name == childAttribute.Value)
                            {
                                return enumCandidate;
                            }
                        }
                    }

                    // if we have a match (case-insensitve) for the enum member value name in the supplied string then use this value
                    if (Enum.TryParse(childAttribute.Value, true, out T converted))
                    {
                        return converted;
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Reads the InnerText of an XML element as a specified type.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the node text value.
        /// </typeparam>
        /// <param name="node">
        /// Base XmlNode to look on.
        /// </param>
        /// <param name="defaultValue">
        /// Specified default value to return if the InnerText isn't found or parsable.
        /// </param>
        /// <returns>
        /// If found, the InnerText of the node read as type T; otherwise the supplied defaultValue.
        /// </returns>
        public static T ReadCurrentNode<T>(this XmlNode node, T defaultValue)
            where T : IConvertible
        {
            // InnerText joins all descendant text, so a node with child elements converts their
            // combined text. Text that doesn't convert throws.
            if (node is not null && !string.IsNullOrEmpty(node.InnerText))
            {
                return (T)System.Convert.ChangeType(node.InnerText, typeof(T), CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        /// <summary>
        /// When writing out a file, writes the tag out with the value.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the element to write.
        /// </typeparam>
        /// <param name="writer">
        /// The XmlWriter being used to write out the file.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <param name="value">
        /// Value to store.
        /// </param>
        public static void WriteElement<T>(this XmlWriter writer, string path, T value)
        {
            // A null value writes an empty element rather than omitting it.
            writer.WriteElementString(path, value is null ? null : value.ToString());
        }

        /// <summary>
        /// When writing out a file, writes the node out with the attribute and the value.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the attribute to write.
        /// </typeparam>
        /// <param name="writer">
        /// The XmlWriter being used to write out the file.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <param name="value">
        /// Value to store.
        /// </param>
        public static void WriteAttribute<T>(this XmlWriter writer, string path, T value)
        {
            writer.WriteAttributeString(path, value is null ? null : value.ToString());
        }

        /// <summary>
        /// Writes the InnerText representation of an enum value, taking into consideration use of the <see cref="XmlEnumAttribute"/> to control text used.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the enumeration being written.
        /// </typeparam>
        /// <param name="writer">
        /// The <see cref="XmlWriter"/> to write the node to.
        /// </param>
        /// <param name="xpath">
        /// The name of the tag written.
        /// </param>
        /// <param name="value">
        /// The enum value whose InnerText should be written out.
        /// </param>
        public static void WriteElementFromEnum<T>(this XmlWriter writer, string xpath, T value)
            where T : Enum
        {
            // When present, the XmlEnumAttribute name is written, which is what ReadElementAsEnum
            // and ReadAttributeAsEnum try first, so values read back to the same member.
            XmlEnumAttribute? attrib = value.GetAttributeOfType<XmlEnumAttribute>();
            if (attrib != null)
            {
                writer.WriteElementString(xpath, attrib.Name);
            }
            else
            {
                writer.WriteElementString(xpath, value is null ? null : value.ToString());
            }
        }

        /// <summary>
        /// When writing out an attribute from an enum value, respect <see cref="XmlEnumAttribute" />s used for string representation.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the enumeration to write.
        /// </typeparam>
        /// <param name="writer">
        /// The XmlWriter being used to write out the file.
        /// </param>
        /// <param name="path">
        /// XPath value.
        /// </param>
        /// <param name="value">
        /// Value to store.
        /// </param>
        public static void WriteAttributeFromEnum<T>(this XmlWriter writer, string path, T value)
            where T : Enum
        {
            // As in WriteElementFromEnum, the XmlEnumAttribute name wins so ReadAttributeAsEnum
            // reads the same member back.
            XmlEnumAttribute? attrib = value.GetAttributeOfType<XmlEnumAttribute>();
            if (attrib != null)
            {
                writer.WriteAttributeString(path, attrib.Name);
            }
            else
            {
                writer.WriteAttributeString(path, value is null ? null : value.ToString());
            }
        }

        /// <summary>
        /// Writes a C# object to the given <paramref name="writer"/> XML writer using .Net XML serialization.
        /// </summary>
        /// <typeparam name="T">
        /// The type of serialized object.
        /// </typeparam>
        /// <param name="writer">
        /// Target XmlWriter.
        /// </param>
        /// <param name="tag">
        /// Name of the tag when writing out.
        /// </param>
        /// <param name="value">
        /// The object to serialize into the XML file.
        /// </param>
        public static void WriteWithXmlSerializer<T>(this XmlWriter writer, string tag, T value)
        {
            // The object is serialized into a separate buffer so its output can be nested under
            // tag in writer. The declaration is omitted because it cannot appear inside a document
            // already being written.
            MemoryStream stream = new MemoryStream();
            using XmlWriter tempWriter = XmlWriter.Create(stream, new XmlWriterSettings { OmitXmlDeclaration = true });

            XmlSerializerNamespaces emptyNamespace = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer adding xsi and
            // xsd namespace declarations to the root element.
            emptyNamespace.Add(string.Empty, string.Empty);

            XmlSerializer ser = new XmlSerializer(typeof(T));
            ser.Serialize(tempWriter, value, emptyNamespace);
            tempWriter.Dispose(); // written out before it is read back, and not flushed into the closed stream later
            // Rewinding makes the reader start at the first serialized byte.
            stream.Position = 0L;

            using (StreamReader sr = new StreamReader(stream))
            {
                writer.WriteStartElement(tag);
                // WriteRaw copies the text without checking, giving
                // <tag><SerializedRoot>...</SerializedRoot></tag>.
                writer.WriteRaw(sr.ReadToEnd());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a C# class instance from the given node, using .Net XML deserialization.
        /// </summary>
        /// <typeparam name="T">
        /// The type of object being read out of the XmlNode using serialization.
        /// </typeparam>
        /// <param name="rootNode">
        /// The root XmlNode of where we're deserializing within the node tree.
        /// </param>
        /// <param name="xpath">
        /// The node path to the location of the serialized data to read.
        /// </param>
        /// <returns>
        /// A new object of type T, deserialized from the XML content.
        /// </returns>
        public static T? ReadWithXmlSerializer<T>(this XmlNode rootNode, string xpath)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));

            // xpath should select the wrapper element written by WriteWithXmlSerializer, whose
            // InnerXml is the serialized root.
            XmlNode? tempNode = rootNode.SelectSingleNode(xpath);
            if (tempNode == null)
            {
                // A missing node throws rather than returning default.
                throw new XmlException(Strings.MissingXmlSignalGroups);
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(tempNode.InnerXml)))
            {
                return (T?)ser.Deserialize(reader);
            }
        }
    }
}
