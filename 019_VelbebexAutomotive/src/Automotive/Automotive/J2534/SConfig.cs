/*
 * Holds an unsigned parameter/value pair and converts it to and from XML. Each direction copies
 * the two fields through the nested mutable class, because that is the type XmlSerializer reads
 * and writes. Both methods use the same serialized type and root name, so text from ToXml parses
 * back with FromXml.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Velbebex.Automotive.OBD.J2534
{
    public readonly struct SConfig
    {
        /// <summary>
        /// The struct has sequential layout, so the marshalers copy it natively as the parameter
        /// followed by the value, 8 bytes in all.
        /// </summary>
        private readonly uint param;
        private readonly uint val;

        public SConfig(uint parameter, uint value)
        {
            param = parameter;
            val = value;
        }

        public static SConfig FromXml(string xml)
        {
            var serializer = new XmlSerializer(typeof(SConfigSerializable));
            using var xAttr = XmlReader.Create(new StringReader(xml));
            // The as-cast yields null if nothing usable comes back, and that case raises
            // SerializationException instead of returning a zero pair.
            var sConfig = serializer.Deserialize(xAttr) as SConfigSerializable
                          ?? throw new SerializationException("Lo stream di dati non contiene dati validi.");
            return new SConfig(sConfig.Parameter, sConfig.Value);
        }

        public string ToXml()
        {
            var serializer = new XmlSerializer(typeof(SConfigSerializable));
            var sConfig = new SConfigSerializable { Parameter = param, Value = val };
            using var writer = new StringWriter();
            serializer.Serialize(writer, sConfig);
            return writer.ToString();
        }

        /// <summary>
        /// XmlSerializer needs a public class with a parameterless constructor and settable
        /// properties, which the readonly struct does not provide.
        /// </summary>
        [Serializable]
        [XmlRoot("SConfig")]
        public class SConfigSerializable
        {
            private uint _parameter;
            private uint _value;

            public uint Parameter
            {
                get => _parameter;
                set => _parameter = value;
            }

            public uint Value
            {
                get => _value;
                set => _value = value;
            }
        }
    }
}
