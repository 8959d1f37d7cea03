using AtfxTools;
using AtfxTools.AtfxElements;
using AtfxTools.RelationsAndAttributes;
using System;
using System.Xml.Linq;

/// <summary>
/// Represents a gear ratio element instance.
/// </summary>
internal sealed class GearRatioElement : ElementBase
    {
        #region ENUMS, CONSTANTS AND MEMBERS

        /// <summary>
        /// AtfxElementName.
        /// </summary>
        public const string ElementName = "GearRatio";

        /// <summary>
        /// Element BaseType.
        /// </summary>
        public const string BaseType = "AoAny";

        /// <summary>
        /// Row name of the gear.
        /// </summary>
        private string _GearRowName;

        /// <summary>
        /// Row id of the gear.
        /// </summary>
        private int _GearRowId;

        /// <summary>
        /// Ratio value.
        /// </summary>
        private double _Ratio;

        /// <summary>
        /// Element Id.
        /// </summary>
        private readonly int _GearRatioId;

        /// <summary>
        /// Relation aou_any: id of the gear's parent (the vehicle).
        /// </summary>
        private int _AouAnyId;

        #endregion ENUMS, CONSTANTS AND MEMBERS

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="GearRatioElement"/> class.
        /// </summary>
        /// <param name="gearRowName"></param>
        /// <param name="gearRowId"></param>
        /// <param name="ratio"></param>
        /// <param name="idTracker"></param>
        public GearRatioElement(string gearRowName, int gearRowId, double ratio, IdTracker idTracker)
        {
            _GearRowName = gearRowName;
            _GearRowId = gearRowId;
            _Ratio = ratio;

            // Each instance takes the next GearRatio id from the shared tracker, so construction
            // order sets the ids.
            _GearRatioId = idTracker.GetNextId(AtfxLinkElementEnum.GearRatio);
        }

        #endregion CONSTRUCTORS

        #region GETTER and SETTER
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override int Id => _GearRatioId;

        /// <summary>
        /// Gets the id of the aou_any relation.
        /// </summary>
        /// <returns></returns>
        public int GetAouAnyId()
        {
            return _AouAnyId;
        }

        /// <summary>
        /// Sets the id of the aou_any relation.
        /// </summary>
        /// <param name="id"></param>
        public void SetAouAnyId(int id)
        {
            // Nothing else sets the aou_any id. It stays 0 until this is called, and it must be
            // called before the instance XML is built.
            _AouAnyId = id;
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
            // This is the type definition shared by all instances and does not depend on any
            // instance. The aou_any relation here allows at most one target.
            XElement xElement = NewXElement(
                /*Element*/ElementName,
                NewXElement("ao_type", /*Value*/ElementName),

                NewXElement("ao_link",/*Value*/BaseType),

                GetApplicationAttribute(ElementName, dm, ac),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"gear_row_id", /*SweQual dtype*/"aa_longlong"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"gear_row_name", /*SweQual dtype*/"aa_string"),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"ratio", null, null, null, OdsDataType.aa_double),
                GetApplicationAttribute(ElementName, dm, ac,/*SweQual Name*/"source", null, null, null, OdsDataType.aa_longlong),

                GetRelationAttribute(/*Relation Name*/"aou_any", /*Target*/"aou_any", null, 1, "1", "path", ElementName, ac)
                );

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
            // ao_type is built from the lowercased constants, for example "aoe_" + "aoany" + "." +
            // "gearratio" gives "aoe_aoany.gearratio". The ratio is passed to FormatDoubleForXml
            // with 8, and aou_any is written as whatever id was last set.
            XElement xElement = NewXElement(ElementName,
                /*Id*/  NewXElement("aoe_id", _GearRatioId),
                        NewXElement("gear_row_name", _GearRowName),
                        NewXElement("ao_type", "aoe_" + BaseType.ToLowerInvariant() + "." + ElementName.ToLowerInvariant()),
                        NewXElement("gear_row_id", _GearRowId),
                        NewXElement("ratio", FormatDoubleForXml(_Ratio, 8)),

                /*AouAnyId*/     NewXElement("aou_any", GetAouAnyId()));

            return xElement;
        }

        #endregion OVERRIDES
    }
