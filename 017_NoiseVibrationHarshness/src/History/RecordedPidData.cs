namespace NoiseVibrationHarshness.History
{
    #region Using directives

    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.IO;
    using System.Text;
    using System.Xml;
    using MelnoZa.Common;
    using Velbebex.Automotive.OBD;
    using Velbebex.Automotive.OBD.Commands;
    using Velbebex.Numerics;

    #endregion

    /// <summary>
    /// Represents a custom PID signal and all of the recorded values within.
    /// </summary>
    public class ObdiiCustomPidArray
    {
        #region Private Constants and Fields

        /// <summary>
        /// The collection of all recorded PID values for <see cref="ObdiiCustom"/>.
        /// </summary>
        private ImmutableList<Point<double>> recordedPidData = ImmutableList<Point<double>>.Empty;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the custom PID definition.
        /// </summary>
        public ObdiiCustom? ObdiiCustom { get; set; }

        /// <summary>
        /// Gets or sets the collection of all recorded PID values for <see cref="ObdiiCustom"/>.
        /// </summary>
        public required ImmutableList<Point<double>> RecordedPidData
        {
            get => recordedPidData;
            set => recordedPidData = value;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Serializes a custom PIDs definition and signal data to a binary stream.
        /// </summary>
        /// <param name="bw">
        /// The binary writer opened and pointing to the save stream.
        /// </param>
        /// <param name="recordedPidData">
        /// The recorded data.
        /// </param>
        /// <param name="obdiiCustom">
        /// The definition.
        /// </param>
        public static void SaveToBinaryWriter(BinaryWriter bw, ImmutableList<Point<double>> recordedPidData, ObdiiCustom obdiiCustom)
        {
            BinaryWriterNamedDataBlockWriter contentsBlock;

            // Build the XML before writing anything, so a failure inside SaveAsXml leaves the
            // stream untouched.
            var xmlContent = GetXmlContent(obdiiCustom);

            // The block name is the text "recordedPidData", taken from the parameter name. The
            // loader matches it against nameof its field, so renaming either one stops saved data
            // from loading.
            contentsBlock = new BinaryWriterNamedDataBlockWriter(bw, nameof(recordedPidData));

            // Written as a length-prefixed string ahead of the data block, because
            // LoadFromBinaryReader calls ReadString before it reads any block.
            bw.Write(xmlContent);

            contentsBlock.Start();
            // Each point is 16 bytes, X then Y as doubles; the loader derives the point count from
            // this size.
            foreach (var pidDataPoint in recordedPidData)
            {
                bw.Write(pidDataPoint.X);
                bw.Write(pidDataPoint.Y);
            }

            contentsBlock.End();

            // An empty-named block ends the block list; the load loop stops only when it reads
            // one.
            contentsBlock = new BinaryWriterNamedDataBlockWriter(bw, string.Empty);
            contentsBlock.WriteEmptyBlock();
        }

        /// <summary>
        /// Deserialises custom PID data from a binary stream.
        /// </summary>
        /// <param name="binaryReader">
        /// The binary reader opened and pointing to the save stream.
        /// </param>
        public void LoadFromBinaryReader(BinaryReader binaryReader)
        {
            // Steps must mirror SaveToBinaryWriter: XML string first, then named blocks up to the
            // empty-named one.
            var xmlContent = binaryReader.ReadString();
            // ObdiiCustom is replaced here, before any block is read, so a later failure leaves
            // the new definition with the old RecordedPidData.
            LoadFromXml(xmlContent);

            List<Point<double>> data = new();
            BinaryReaderNamedDataBlockReader contentBlock;

            do
            {
                contentBlock = new BinaryReaderNamedDataBlockReader(binaryReader);

                if (contentBlock.BlockName == nameof(recordedPidData))
                {
                    // Two doubles per point, so a DataSize of 160 bytes gives 160 / 8 / 2 = 10
                    // points; integer division drops a trailing partial point.
                    var valueCount = (int)(contentBlock.DataSize / sizeof(double) / 2);
                    data.Capacity = valueCount;

                    contentBlock.SeekToDataInStream();

                    while (valueCount > 0)
                    {
                        var x = binaryReader.ReadDouble();
                        var y = binaryReader.ReadDouble();
                        data.Add(new Point<double>(x, y));
                        valueCount--;
                    }
                }

                // Runs for every block, including ones with other names, so those are skipped
                // unread.
                contentBlock.SeekToNextByteAfterBlockInStream();
            } while (contentBlock.BlockName != string.Empty);

            // Assigned only after the whole block list has been read.
            RecordedPidData = data.ToImmutableList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Serializes a custom PID to an XML string.
        /// </summary>
        /// <param name="obdiiCustom">
        /// The supplied custom PID definition.
        /// </param>
        /// <returns>
        /// The XML content.
        /// </returns>
        private static string GetXmlContent(ObdiiCustom obdiiCustom)
        {
            StringBuilder stringBuilder = new();

            // Without the declaration the string is just the root element, and LoadXml accepts it
            // directly.
            XmlWriterSettings settings = new() { OmitXmlDeclaration = true };
            using (XmlWriter writer = XmlWriter.Create(stringBuilder, settings))
            {
                // The root element name must match the SelectSingleNode lookup in LoadFromXml.
                writer.WriteStartElement("ObdiiCustomPidArray");

                // The property set must match the ObdiiPropertySet.Common used by CreateFromXml on
                // load.
                obdiiCustom.SaveAsXml(writer, ObdiiPropertySet.Common);

                writer.WriteEndElement();
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Deserialises an XML string to an instance of a custom PID.
        /// </summary>
        /// <param name="xmlContent">
        /// The XML content.
        /// </param>
        /// <exception cref="XmlException">
        /// If the XML could not be correctly read.
        /// </exception>
        private void LoadFromXml(string xmlContent)
        {
            XmlDocument xmlDocument = new();
            xmlDocument.LoadXml(xmlContent);

            var topXmlNode = xmlDocument.SelectSingleNode("ObdiiCustomPidArray");

            if (topXmlNode is null)
            {
                throw new XmlException("NVH XML is missing a ObdiiCustomPidArray");
            }

            var engineXmlNode = topXmlNode.SelectSingleNode("ObdiiCustom");
            if (engineXmlNode is null)
            {
                throw new XmlException("NVH XML is missing a ObdiiCustom entry");
            }

            var custom = ObdiiCustom.CreateFromXml(engineXmlNode, ObdiiPropertySet.Common, out var result);

            // A null result is the only failure checked; the out result is not inspected.
            if (custom is null)
            {
                throw new XmlException("NVH XML could not read an ObdiiCustom entry.");
            }

            ObdiiCustom = custom;
        }

        #endregion
    }
}
