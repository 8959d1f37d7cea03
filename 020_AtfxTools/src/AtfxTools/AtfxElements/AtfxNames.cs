// Names the element classes write into the ATFX file: ASAM ODS base element, attribute and relation names
// and the application names this writer gives them.

namespace AtfxTools.AtfxElements
{
    /// <summary>Attribute, relation and tag names of the Channel and CustomerDetails elements.</summary>
    internal static class Attributes
    {
        /// <summary>
        /// Name and nvalue are separate constants with the same text "name". Changing one leaves
        /// the other as it is.
        /// </summary>
        public const string Name = "name";
        public const string id = "id";
        public const string InstanceName = "basename";
        public const string nvalue = "name";
        // No ODS base attribute: these are application attributes of their own.
        public const string sval = null;
        public const string r_long = null;
        public const string n = null;
        public const string ElementInstance = "instance";
        public const string aggregates = "mime_type";
        public const string AggregatesPrefix = "application/x-asam.";
        public const string ModelAccess = ".";

        public const string AoAny = "AoAny";
        /// <summary>
        /// Same text as ElementNames.AoChannel and InverseRelation.
        /// </summary>
        public const string AoChannel = "Channel";
        /// <summary>
        /// Same text as AoTestDeviceElement.RelationAndElementBaseName.
        /// </summary>
        public const string AoStructureComponent = "AoTestDevice";
        public const string CustomerDetails = "CustomerDetails";

        public const string Address = "address";
        public const string PhoneNumber = "phone_number";
        public const string Test = "test";
        public const string Type_Specification = "type_specification";
        public const string Type_Description = "type_description";
        public const string Comment = "comment";

        public const string Independent = "independent";
        public const string Unit = "unit";
        public const string Scope = "scope";
        public const string MeasurementQuantity = "MeasurementQuantity";

        // The relations name the child that holds the related instance's id; a null base relation is an application relation.
        public const string ScopeRelation = Scope;
        public const string ScopeBaseRelation = null;
        public const string IndependentRelation = Independent;
        public const string MeasurementQuantityRelation = MeasurementQuantity;
        public const string UnitRelation = Unit;
        public const string TestRelation = Test;
        /// <summary>
        /// A separate constant from CardinalityStrings.Unlimited, although both hold "n".
        /// </summary>
        public const string Unlimited = "n";
        public const string InverseRelation = "Channel";
    }

    /// <summary>Application element names used as instance keys.</summary>
    internal static class ElementNames
    {
        public const string AoChannel = "Channel";
        public const string CustomerDetails = "CustomerDetails";
    }

    /// <summary>Further names and values of the ATFX file.</summary>
    internal static class AtfxStrings
    {
        public const string Element = "element";
        public const string Name = "name";
        /// <summary>
        /// Holds "basename", the same text as Attributes.InstanceName.
        /// </summary>
        public const string Datatype = "basename";
        public const string MeaResult = "description";
        public const string Vehicle = "Vehicle";
        public const string DirectTestRunRef = "directTestRunRef";
        /// <summary>
        /// Cased the way bool.ToString() writes false.
        /// </summary>
        public const string False = "False";
    }

    /// <summary>The ODS notation of relation cardinalities.</summary>
    internal static class CardinalityStrings
    {
        public const string Unlimited = "n";
    }

    /// <summary>Keys under which the IdTracker counts the instances of elements.</summary>
    internal static class AtfxLinkElementEnum
    {
        public const string LocalColumn = "LocalColumn";
        public const string GearRatio = "GearRatio";
    }

    /// <summary>The ODS base element AoTestDevice.</summary>
    internal static class AoTestDeviceElement
    {
        public const string RelationAndElementBaseName = "AoTestDevice";

        public static class Attributes
        {
            /// <summary>
            /// The same text as AtfxStrings.MeaResult and the NvhTest "description" attribute.
            /// </summary>
            public const string EventType = "description";
        }
    }

    /// <summary>The ODS base element AoEnvironment.</summary>
    internal static class AoEnvironmentElement
    {
        public const string RelationAndElementBaseName = "AoEnvironment";
    }

    /// <summary>Names of the ODS parameter elements (AoParameter, AoParameterSet) as the writer uses them.</summary>
    internal static class ParameterNames
    {
        public const string AIF_ID = "id";
        public const string AIF_NAME = "name";
        public const string AIF_DATA_TYPE = "parameter_datatype";
        public const string AIF_UNIT = "unit";
        /// <summary>
        /// The name constants are case-sensitive: DEF_AO_NAME is "NAME", while AIF_NAME is "name".
        /// </summary>
        public const string DEF_AO_NAME = "NAME";
        public const string DEF_AO_IDENTIFIER = "IDENTIFIER";
        public const string UNIT_CODE = "version";
        public const string PHYS_DIM_ELEMENT__NAME = null;
        /// <summary>
        /// Same text as Attributes.MeasurementQuantity.
        /// </summary>
        public const string ALL_PARAM_SET_RELATION_NAME = "MeasurementQuantity";
    }
}
