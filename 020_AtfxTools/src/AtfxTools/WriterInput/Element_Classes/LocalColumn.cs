using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// Represents a local column element instance.
/// </summary>
internal sealed class LocalColumnElement : ElementBase
    {
        #region ENUMS, CONSTANTS AND MEMBERS

        /// <summary>
        /// AtfxElementName.
        /// </summary>
        public const string ElementName = "LocalColumn";

        /// <summary>
        /// Element BaseType.
        /// </summary>
        public const string BaseType = "AoLocalColumn";

        /// <summary>
        /// Component data.
        /// </summary>
        private IComponentData _ColumnComponentData;

        /// <summary>
        /// Stream for writing to the NVH file.
        /// </summary>
        private FileStream _NVHFile;

        /// <summary>
        /// Header of the column.
        /// </summary>
        private IndependentFlag _Header;

        /// <summary>
        /// AxisType of the column.
        /// </summary>
        private AxisType _AxisType;

        /// <summary>
        /// Element Id.
        /// </summary>
        private readonly int _LocalColumnId;

        /// <summary>
        /// Relation aoe_columns: id of the column's measurement quantity.
        /// </summary>
        private int _AoeColumnsId;

        /// <summary>
        /// Submatrix Ids of submatrixes that use this column.
        /// </summary>
        private IEnumerable<int> _SubmatrixIds;

        #endregion ENUMS, CONSTANTS AND MEMBERS

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalColumnElement"/> class.
        /// </summary>
        /// <param name="columnComponentData">ColumnDataComponent.</param>
        /// <param name="nvhFile">NVH file stream.</param>
        /// <param name="idTracker">Id tracker.</param>
        /// <param name="header">Declares whether the column is a header or not.</param>
        /// <param name="axisType">SweQuaList AxisType.</param>
        public LocalColumnElement(IComponentData columnComponentData, FileStream nvhFile, IdTracker idTracker, IndependentFlag header, AxisType axisType)
        {
            // The stream is stored as given and shared. This class writes to it but never closes
            // or disposes it.
            _ColumnComponentData = columnComponentData;
            _NVHFile = nvhFile;
            _Header = header;
            _AxisType = axisType;

            // Each instance takes the next LocalColumn id from the tracker, so construction order
            // sets the ids.
            _LocalColumnId = idTracker.GetNextId(AtfxLinkElementEnum.LocalColumn);
            // This starts as an empty list, so an instance whose submatrix ids are never set still
            // writes an empty relation value.
            _SubmatrixIds = Array.Empty<int>();
        }

        #endregion CONSTRUCTORS

        #region GETTER and SETTER
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override int Id
        {
            get
            {
                return _LocalColumnId;
            }
        }

        /// <summary>
        /// Gets the id of the aoe_columns relation.
        /// </summary>
        /// <returns></returns>
        public int GetAoeColumnsId()
        {
            return _AoeColumnsId;
        }

        /// <summary>
        /// Sets the id of the aoe_columns relation.
        /// </summary>
        /// <param name="id"></param>
        public void SetAoeColumnsId(int id)
        {
            // Nothing else sets the aoe_columns id. It stays 0 until this is called.
            _AoeColumnsId = id;
        }

        /// <summary>
        /// Gets the submatrix ids that use this instance.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<int> GetSubmatrixIds()
        {
            return _SubmatrixIds;
        }

        /// <summary>
        /// Sets the submatrix ids.
        /// </summary>
        /// <param name="ids"></param>
        public void SetSubmatrixIds(IEnumerable<int> ids)
        {
            // The sequence is stored without copying and is only enumerated when the instance XML
            // is built. Later changes to its source show up in the output.
            _SubmatrixIds = ids;
        }

        /// <summary>
        /// Returns the count of items in the column.
        /// </summary>
        /// <returns></returns>
        public int GetDataItemCount()
        {
            return _ColumnComponentData.DataItemCount;
        }

        #endregion GETTER AND SETTER
        #region PUBLIC METHODS

        /// <summary>
        /// Get Elementtype Definition. Sets already if a relationship exists.
        /// </summary>
        /// <param name="dm"></param>
        /// <param name="ac"></param>
        /// <returns></returns>
        public static XElement GetElementDefinition(AtfxDeclarationsManager dm, AttributeChecker ac)
        {
            XElement xElement = NewXElement(
                /*Element*/ElementName,
                NewXElement("ao_type", /*Value*/ElementName),

                NewXElement("ao_link",/*Value*/BaseType),

                GetApplicationAttribute(ElementName, dm, ac),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"column_id", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"column_anchor", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"column_anchor_start_index", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"column_anchor_column_number", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"independent_flag", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"spacing", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"name", /*SweQual dtype*/"aa_string"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"source_id", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"source_value", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"source_type", null, null, null, OdsDataType.aa_enum, /*EnumType*/typeof(AxisType)),

                GetRelationAttribute(/*Relation Name*/"aoe_LocalColumn_submatrices", /*Target*/"aoe_LocalColumn_submatrices", /*Inverse*/null, /*Max occurs*/1, /*Application model*/"1", /*Path*/"attribute", ElementName, ac),
                GetRelationAttribute(/*Relation Name*/"aoe_columns", /*Target*/"aoe_columns", /*Inverse*/null, /*Max occurs*/1, /*Application model*/"1", ElementName, /*ElementTypeTarget*/ElementName, ac));

            return xElement;
        }

        #endregion PUBLIC METHODS

        #region OVERRIDES

        /// <summary>
        /// Gets the atf.xml element for this instance.
        /// </summary>
        /// <returns></returns>
        protected override XElement GetXmlForInstance()
        {
            // The offset is read before this column's values are appended, so it marks where they
            // start. For example, a 4096-byte file gives start_offset 4096 and the values occupy
            // bytes from 4096 on. Anything else written to the stream in between would shift it.
            long startOffset = _NVHFile.Length;
            bool isTimeData = _ColumnComponentData.IsTimeData;

            // Time-data columns put nothing in the binary file. They get no values block, and a
            // time_string replaces the datatype.
            if (isTimeData == false)
            {
                // Each call appends the column again. Building this instance's XML twice would
                // write the values twice, and the second block would get a new offset.
                _ColumnComponentData.WriteToStream(_NVHFile);
            }

            // Children are added in a fixed order: column_kind, optional values, aoe_id, name,
            // datatype or time_string, then the relations and source fields.
            XElement xElement = NewXElement(ElementName,
                NewXElement("column_kind", isTimeData ? "time" : "data"));

            if (isTimeData == false)
            {
                // item_count and bytes_per_value together describe how much is read from
                // start_offset. For example, 1000 items at 8 bytes each span 8000 bytes.
                xElement.Add(NewXElement("values",
                    NewXElement("component",
                        NewXElement("streaming_query_uri", "am_double"),
                        NewXElement("soft_query_uri", AtfxTypeConversion.ConvertTypeSpecDataTypeToString(_ColumnComponentData.TypeSpecDataType)),
                        NewXElement("item_count", GetDataItemCount()),
                        NewXElement("start_offset", startOffset),
                        NewXElement("bytes_per_value", _ColumnComponentData.BytesPerValue),
                        NewXElement("flags", "abc"),
                        NewXElement("flags2", "sdf"))));
            }

            xElement.Add(NewXElement("aoe_id", _LocalColumnId));
            xElement.Add(NewXElement("name", _ColumnComponentData.Name));

            if (isTimeData == false)
            {
                xElement.Add(NewXElement("datatype", AtfxTypeConversion.ConvertOdsDataTypeToString(_ColumnComponentData.OdsDataType)));
            }
            else
            {
                xElement.Add(NewXElement("time_string", _ColumnComponentData.TimeString));
            }

            // The submatrix ids are written as one space-separated value.
            xElement.Add(NewXElement("aoe_LocalColumn_submatrices", GetSpaceDelimitedIdList(GetSubmatrixIds())));
            xElement.Add(NewXElement("aoe_columns", GetAoeColumnsId()));
            xElement.Add(NewXElement("source_type", AtfxHelper.GetAtfxName(_AxisType)));

            // This value is the same for every column, whatever its data or axis type.
            xElement.Add(NewXElement("source_value", 15));
            // Only a header whose integer value is exactly 1 selects the first spacing string.
            // Every other value selects the second.
            xElement.Add(NewXElement("spacing", (int)_Header == 1 ? "abc" : "sdf"));

            return xElement;
        }

        #endregion OVERRIDES
    }
