using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtfxTools;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using Xunit;

namespace AtfxTools.Tests
{
    public class AttributeCheckerTests
    {
        [Fact]
        public void ModelErrorsAreReportedAgainstTheBaseModel()
        {
            var checker = new AttributeChecker();
            checker.AddAttributeToCheckLater(new AttributeToCheck("comment", null, null, null, OdsDataType.String, null, "MeasurementQuantity"));
            checker.AddRelationAttributeToCheckLater(new RelationToCheck("Unit", "Unit", "no_such_relation", 1, "1", "measQuantities", "MeasurementQuantity"));
            checker.AddRelationAttributeToCheckLater(new RelationToCheck("MeasurementQuantity", "MeasurementQuantity", null, 1, "1", "Channel", "Channel"));

            // The queued attributes and relations are only checked here, and every error is
            // collected in Errors.
            Assert.False(checker.CheckAttributes());
            // A bad relation name is reported against the base element type AoMeasurementQuantity,
            // not the application name.
            Assert.Contains("Inexistent relation name no_such_relation on element type AoMeasurementQuantity", checker.Errors);
            Assert.Contains("The inverse relation Channel is not defined on MeasurementQuantity", checker.Errors);
            Assert.Contains("MeasurementQuantity does not have the mandatory relation measurement", checker.Errors);
            Assert.Contains("MeasurementQuantity does not have the attribute datatype", checker.Errors);
            Assert.DoesNotContain("Channel does not have", checker.Errors);
        }

        [Theory]
        [InlineData("scanTool", "4", 0)]
        [InlineData(null, null, 2)]
        [InlineData("fast", "4", 1)]
        [InlineData("static", "4 5", 1)]
        [InlineData("static", "4 4", 2)]
        public void InstancesMustGiveObligatoryAttributesAndRelations(string tachInputType, string testEquipment, int errorCount)
        {
            var checker = new AttributeChecker();
            checker.AddAttributeToCheckLater(new AttributeToCheck("tachInputType", null, ObligatoryStatus.Mandatory, null, OdsDataType.Enum, typeof(AtfxTachInputType), "EngineRpm"));
            checker.AddRelationAttributeToCheckLater(new RelationToCheck("directTestRunRef", "directTestRunRef", null, 1, "1", "EngineRpm", "EngineRpm"));
            // An attribute or relation left out is added as no element at all. With both missing,
            // each gives its own error.
            var instance = new XElement("ao_testdevice", new XElement("id", 1),
                tachInputType == null ? null : new XElement("tachInputType", tachInputType),
                testEquipment == null ? null : new XElement("directTestRunRef", testEquipment));
            // EngineRpmElement is in the global namespace of the AtfxTools assembly. With
            // throwOnError true, a renamed type fails here instead of passing null on.
            Type engineRpm = typeof(AtfxFileWriter).Assembly.GetType("EngineRpmElement", true);
            var errors = new List<string>();

            // An empty model is enough, since the checker holds the definitions queued above.
            checker.CheckElementInstanceAgainstAttributeDefinitions(instance, new AtfxDeclarationsManager(new XElement("model")), engineRpm, errors);

            Assert.Equal(errorCount, errors.Count);
        }
    }
}
