/*
 * Holds a pulley entry made of a name, a short name and a number, which cannot change after
 * construction, and moves it to and from binary streams and XML. The binary constructor reads the
 * three values in the same order that WriteBinary writes them. XML output goes either to an
 * XmlWriter or into a new element appended under an existing node, with the number written in
 * invariant culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace NoiseVibrationHarshness.VehicleDetails;

public record ReadOnlyCustomPulley
{
   private readonly string nameValue = string.Empty;
   private readonly string shortNameValue = string.Empty;
   private readonly double numericValue;

   public ReadOnlyCustomPulley(string name, string shortName, double value)
   {
      Name = name;
      ShortName = shortName;
      Value = value;
   }

   /// <summary>
   /// C# evaluates the arguments left to right, so the two strings and then the double are taken in
   /// stream order.
   /// </summary>
   public ReadOnlyCustomPulley(BinaryReader reader) : this(reader.ReadString(), reader.ReadString(), reader.ReadDouble()) { }

   /// <summary>
   /// All three properties keep their field defaults (empty strings and zero) unless the node has
   /// attributes, its trimmed inner text parses as an invariant-culture float, and both attributes
   /// are present. Any other input gives an empty entry rather than an exception. For example,
   /// inner text " 2.5 " parses to 2.5.
   /// </summary>
   public ReadOnlyCustomPulley(XmlNode customNode)
   {
      XmlAttribute? nameAttribute = null;
      XmlAttribute? shortNameAttribute = null;
      double valueData = 0;

      if (customNode.Attributes != null)
      {
         nameAttribute = customNode.Attributes[NvhMeasurementXmlNodeName.Name];
         shortNameAttribute = customNode.Attributes[NvhMeasurementXmlNodeName.ShortName];

         if (double.TryParse(customNode.InnerText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out valueData)
             && nameAttribute != null && shortNameAttribute != null)
         {
            Name = nameAttribute.Value;
            ShortName = shortNameAttribute.Value;
            Value = valueData;
         }
      }
   }


   public string Name { get => nameValue; init => nameValue = value; }

   public string ShortName { get => shortNameValue; init => shortNameValue = value; }

   public double Value { get => numericValue; init => numericValue = value; }

   public void WriteBinary(BinaryWriter writer)
   {
      writer.Write(Name);
      writer.Write(ShortName);
      writer.Write(Value);
   }

   public void WriteXml(XmlWriter writer)
   {
      writer.WriteStartElement(NvhMeasurementXmlNodeName.CustomPulley);

      writer.WriteAttributeString(NvhMeasurementXmlNodeName.CustomPulleyDerivedName, Name);
      writer.WriteAttributeString(NvhMeasurementXmlNodeName.CustomPulleyDerivedShortName, ShortName);

      // Invariant culture always writes a decimal point, so 2.5 becomes "2.5" and never "2,5",
      // which matches the parse.
      writer.WriteString(Value.ToString(CultureInfo.InvariantCulture));

      writer.WriteEndElement();
   }

   public void AddAsChildXmlNode(XmlNode parentNode)
   {
      // OwnerDocument is null when parentNode is itself an XmlDocument, and then nothing is
      // appended.
      XmlDocument? pxmldoc = parentNode.OwnerDocument;
      if (pxmldoc != null)
      {
         XmlElement pxmlElement;
         string sRootNodeName = NvhMeasurementXmlNodeName.CustomPulley;

         pxmlElement = pxmldoc.CreateElement(sRootNodeName);

         pxmlElement.SetAttribute(NvhMeasurementXmlNodeName.CustomPulleyDerivedName, Name);

         pxmlElement.SetAttribute(NvhMeasurementXmlNodeName.CustomPulleyDerivedShortName, ShortName);

         pxmlElement.InnerText = Value.ToString(CultureInfo.InvariantCulture);

         parentNode.AppendChild(pxmlElement);
      }
   }
}
