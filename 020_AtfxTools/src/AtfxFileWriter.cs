/*
 * Writes NVH measurement data as an ATFX XML document plus a separate supplemental data file,
 * opening both output files before any XML is built. Save creates the parent directories, opens
 * the two file streams and hands the supplemental stream to CreateXDocument. That method builds
 * the metadata headers, and GenerateElementsXml creates and cross-links every element. Each
 * element is then built into XML against a shared declarations manager and attribute checker.
 * After the root is assembled, the application model declarations are completed in repeated passes
 * and the collected attributes are validated; a failed check throws before anything is saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AtfxTools.AtfxElements;
using AtfxTools.AtfxEnums;
using AtfxTools.RelationsAndAttributes;
using AtfxTools.WriterInput;


namespace AtfxTools
{
    /// <summary>
    /// Contains methods for saving NVH data as .atfx files.
    /// </summary>
    public class AtfxFileWriter
    {
        /// <summary>
        /// Name for a default component; internal, so other types in the assembly can use it.
        /// </summary>
        internal const string DefaultComponentName = "component_1";

        /// <summary>
        /// Written as the text of the AtfxVersion element in the root.
        /// </summary>
        private const string AtfxVersion = "atfx_file: V1.3.1";

        /// <summary>
        /// Checks whether the parent directory of a given filename exists. If the directory does not exist, it is created.
        /// </summary>
        /// <remarks>
        /// If the provided filename does not include a parent directory path, nothing happens.
        /// </remarks>
        /// <param name="filename"></param>
        public static void CreateParentDirectoryIfNecessary(string filename)
        {
            // Path.GetDirectoryName returns an empty string for a bare name such as "out.atfx" and
            // null for a root path; both skip creation.
            var directory = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(directory))
            {
                // CreateDirectory also creates any missing intermediate folders and does nothing
                // when the folder already exists, so repeated saves into one folder are harmless.
                Directory.CreateDirectory(directory);
            }
        }
        /// <summary>
        /// Saves the ATFX XML to AftxFilename and component data to SupplementalDataFilename. Both
        /// files are created or truncated before the XML is built. If building or attribute
        /// checking throws, both files are left behind with whatever was written so far.
        /// </summary>
        public static void Save(AtfxFilenames filenames, NvhData nvhData, AtfxFileMetaData fileMetaData)
        {
            // Despite its name, this holds the supplemental data file path, not data.
            string compData;
            var aftxFilename = filenames.AftxFilename;
            CreateParentDirectoryIfNecessary(aftxFilename);

            compData = filenames.SupplementalDataFilename;
            CreateParentDirectoryIfNecessary(compData);

            using var stream = new FileStream(aftxFilename, FileMode.Create);
            // The supplemental stream stays open during the whole build because LocalColumnElement
            // receives it while elements are generated. The using declarations dispose it before
            // the main stream at the end of the method.
            using var compFileStream = new FileStream(compData, FileMode.Create, FileAccess.Write);

            var xDocument = CreateXDocument(compData, compFileStream, nvhData, fileMetaData);
            // The root is saved only after CreateXDocument has finished and its attribute checks
            // have passed.
            xDocument.Save(stream, SaveOptions.None);
        }

        private static XElement CreateXDocument(string outFileName, FileStream compDataFile,
            NvhData inputData, AtfxFileMetaData fileMetaData)
        {
            // Local time is taken once so the metadata Date reflects a single moment.
            var now = DateTime.Now;
            // The same instance goes to the declarations manager and into the root, so any content
            // added to it later is still part of the saved document.
            var xCommonNameExporterVersion = CreateXElement("ExporterVersion");
            var declarationsManager = new AtfxDeclarationsManager(xCommonNameExporterVersion);
            var attributeChecker = new AttributeChecker();
            // A single tracker is passed to every element constructor in this build.
            var idTracker = new IdTracker();

            var xmlFile = GenerateAtfxFileMetaDataElement(now, fileMetaData);

            // Only the file name part of the supplemental path is recorded; for example
            // "out/data.bin" becomes "data.bin".
            var fileName = Path.GetFileName(outFileName);
            var atfxFileElement = GenerateAtfxFileElement(fileName);

            var atfxVersionElement = CreateXElement("AtfxVersion", AtfxVersion);

            // Passed to every BuildElement call and checked afterwards; it must be empty for the
            // save to succeed.
            var referencedFilenames = new List<string>();

            // This Select is lazy and runs once, when the root element below enumerates it.
            var elements = GenerateElementsXml(inputData, compDataFile, idTracker, fileMetaData.ExporterVersion).Select(x => x.BuildElement(declarationsManager, attributeChecker, referencedFilenames));

            var xmlFileRoot = CreateXElement("atfx_file",
                                                  new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                                                  new XAttribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "schemaLocation", "http://www.asam.net/xml/ATFX1.3.1 ATFX1.3.1.xsd"),
                                                  xmlFile,
                                                  atfxVersionElement,
                                                  atfxFileElement,
                                                  xCommonNameExporterVersion,
                                                  CreateXElement("atfxFile", elements)
                                                 );

            // Must run after the root is built, because the relations it resolves are those
            // gathered while the elements were built.
            GenerateApplicationModel(declarationsManager, attributeChecker);
            // Throws AtfxWriterException when validation fails, so the caller never saves an
            // incomplete document.
            CheckAttributesAreAsExpected(attributeChecker, referencedFilenames);
            
            return xmlFileRoot;

        }

        /// <summary>
        /// Collects both kinds of failure into one message before throwing, so a caller sees every
        /// problem at once rather than only the first.
        /// </summary>
        private static void CheckAttributesAreAsExpected(AttributeChecker attributeChecker, List<string> referencedFilenames)
        {
            var attributesOk = attributeChecker.CheckAttributes();
            // Any filename still in the list after building counts as an inconsistency.
            var fileGroupsCollectiveConsistent = referencedFilenames.Count == 0;
            if (!attributesOk || !fileGroupsCollectiveConsistent)
            {
                var messageAppend = new System.Text.StringBuilder();
                
                if (!attributesOk)
                {
                    messageAppend.AppendLine("The following attributes are incorrect or missing:");
                    messageAppend.AppendLine();
                    messageAppend.AppendLine(attributeChecker.Errors);
                }

                if (!fileGroupsCollectiveConsistent)
                {
                    messageAppend.AppendLine("filename_unique in fileGroup elements are inconsistent with each other:");
                    // Distinct lists each offending filename once, even if it was added several
                    // times.
                    foreach (var filename in referencedFilenames.Distinct())
                    {
                        messageAppend.AppendLine(filename);
                    }
                }
                // Trim drops the trailing line break left by the last AppendLine.
                throw new AtfxWriterException(messageAppend.ToString().Trim());
            }
        }

        /// <summary>
        /// Repeats until no new declaration is generated, because each pass asks the checker again
        /// for referenced element names. For example, if a first pass declares two new elements,
        /// solveOrder is true and the loop runs again; if the next pass declares none, it stops.
        /// </summary>
        private static void GenerateApplicationModel(AtfxDeclarationsManager declarationsManager,
            AttributeChecker checker)
        {
            bool solveOrder;
            do
            {
                solveOrder = false;
                var applicationElementNames = checker.GetListOfAllElementsReferredToInRelations();
                for (var i = 0; i < applicationElementNames.Length; i++)
                {
                    var applicationElementName = applicationElementNames[i];
                    // Names without a descriptor are skipped, so they never force another pass.
                    var applicationElementId = AtfxDeclarationsManager.FindDescriptorByElementName(applicationElementName);
                    if (applicationElementId != null)
                    {
                        var generateApplicationElementDeclarationIfNotAlreadyDeclared =
                            declarationsManager.GenerateApplicationElementDeclarationIfNotAlreadyDeclared(applicationElementId.GetTargetType(), checker);

                        // The OR keeps the flag set once any element in this pass produced a new
                        // declaration.
                        solveOrder |= generateApplicationElementDeclarationIfNotAlreadyDeclared;
                    }
                }
            } while (solveOrder);
        }

        /// <summary>
        /// Produces the files/channel_group entry that names the supplemental file under the name
        /// "file".
        /// </summary>
        private static XElement GenerateAtfxFileElement(string outFileName)
        {
            return CreateXElement("files",
                CreateXElement("channel_group",
                    CreateXElement("name", "file"),
                    CreateXElement("filename", outFileName)
                ));
        }

        /// <summary>
        /// Creates every element, wires the relation ids between them, and returns them in output
        /// order. The fixed singletons are made first. Each recorded data set then adds its
        /// columns, quantities, channels, OBD PIDs, quantity and optional NVH box. Finally, the
        /// collected ids are set on the singletons and units.
        /// </summary>
        private static List<ElementBase> GenerateElementsXml(NvhData inputData, FileStream compDataFile,
            IdTracker idTracker, string exporterVersion)
        {
            var channels = new List<ChannelElement>();
            var measurementQuantities = new List<MeasurementQuantityElement>();
            var localColumns = new List<LocalColumnElement>();
            var nvhBoxes = new List<ElementBase>();
            var obdiiPids = new List<ObdiiPidElement>();
            var quantities = new List<ElementBase>();

            var environment = new EnvironmentElement("environment", null, null, idTracker);
            var vehicle = new VehicleElement("vehicle", inputData.Vehicle, idTracker);
            var engineRpm = new EngineRpmElement(AtfxHelper.GetAtfxName(inputData.TachInputType), inputData.TachInputType,
                idTracker);
            var scope = new ScopeElement(inputData.Scope, idTracker);
            var testEquipment = new TestEquipmentElement("test_equipment", idTracker);
            var measurement = new MeasurementElement("measurement", idTracker);
            var customerDetails = new CustomerDetailsElement("customer_details", inputData.CustomerDetails, idTracker);
            // One gear element is created per ratio, each pointing to the vehicle's id.
            var gears = GenerateGearsDescription(inputData.Vehicle.GearRatios, vehicle.Id, idTracker);
            var nvhTest = new NvhTestElement(inputData.TestNotes, idTracker);
            var subMatrix = new SubMatrixElement("sub_matrix", idTracker);
            var parameterSet = new ParameterSetElement("parameter_set", idTracker, exporterVersion);

            var parameter1 = new ParameterElement("parameter_1", OdsDataType.DT_STRING, "value_1", idTracker);
            parameter1.SetParameterSetId(parameterSet.Id);
            var parameter2 = new ParameterElement("parameter_2", OdsDataType.DT_STRING, "value_2", idTracker);
            parameter2.SetParameterSetId(parameterSet.Id);
            var parameter3 = new ParameterElement("parameter_3", OdsDataType.DT_BOOLEAN, "value_3", idTracker);
            parameter3.SetParameterSetId(parameterSet.Id);
            var parameter4 = new ParameterElement("parameter_4", OdsDataType.DT_STRING, "value_4", idTracker);
            parameter4.SetParameterSetId(parameterSet.Id);
            var parameter5 = new ParameterElement("parameter_5", OdsDataType.DT_STRING, "value_5", idTracker);
            parameter5.SetParameterSetId(parameterSet.Id);
            var parameter6 = new ParameterElement("parameter_6", OdsDataType.DT_STRING, "value_6", idTracker);
            parameter6.SetParameterSetId(parameterSet.Id);

            var parameters = new List<ElementBase>(6)
            {
                parameter1,
                parameter2,
                parameter3,
                parameter4,
                parameter5,
                parameter6
            };

            // The scan tool stays null when no tool name is given. Every later step that uses it
            // checks for null, so no scan tool element or PID links are written.
            ScanToolElement obdiiScanTool = null;
            if (!string.IsNullOrWhiteSpace(inputData.ObdiiScanTool))
            {
                obdiiScanTool = new ScanToolElement(inputData.ObdiiScanTool, idTracker);
                // The test equipment and scan tool refer to each other's ids.
                testEquipment.SetDerivedFrom(obdiiScanTool.Id);
                obdiiScanTool.SetValidPidId(testEquipment.Id);
            }

            // Units and physical dimensions are built once from the distinct descriptions of all
            // data sets, so every data set shares the same unit elements.
            var recordedDataSetEntry = GetRecordedDataSetEntry(
                GetDistinctUnitsDescriptionsFromRecordedData(inputData.RecordedDataSets), inputData, idTracker);

            vehicle.SetRecEngUnitUutIds(gears.Select(x => x.Id));

            environment.SetAoEnvironmentRef(vehicle.Id);
            measurement.SetUnitsUnderTest(vehicle.Id);

            vehicle.SetRecEngUnitTeImportedUutId(measurement.Id);
            testEquipment.SetOwner(measurement.Id);
            subMatrix.SetLength(measurement.Id);
            parameterSet.SetParameterCount(measurement.Id);
            // SingleItemList wraps one id where a setter expects a collection.
            nvhTest.SetNvhBoxIds(new SingleItemList<int>(measurement.Id));

            nvhTest.SetNvhSorId(customerDetails.Id);

            customerDetails.SetTest(nvhTest.Id);
            measurement.SetNvhTest(nvhTest.Id);

            vehicle.SetRecEngUnitTeCustomUutId(environment.Id);

            testEquipment.SetDepartment(engineRpm.Id);

            measurement.SetParameterSetIds(new SingleItemList<int>(parameterSet.Id));

            engineRpm.SetDirectTestRunRef(testEquipment.Id);
            scope.SetExternalComponent(testEquipment.Id);
            measurement.SetTestEquipment(testEquipment.Id);

            testEquipment.SetResponsible(scope.Id);

            parameterSet.SetParameterIds(parameters.Select(x => x.Id));

            foreach (var recordedDataSet in inputData.RecordedDataSets)
            {
                // Each data set contributes its own component elements, all given the shared units
                // so their unit ids resolve.
                var compDataContainers = LoadRecordedData(recordedDataSet.ComponentData, compDataFile, idTracker,
                    recordedDataSet.IndependentFlag, recordedDataSet.AxisType, recordedDataSetEntry, recordedDataSet.UnitType);

                var distinctUnitsDescriptions = recordedDataSet.GetDistinctUnitsDescriptions();

                // Each description of this set must have a matching unit. A unit type not handled
                // in GetRecordedDataSetEntry gets no unit, so its description fails here with
                // AtfxException.
                for (int i = 0; i < distinctUnitsDescriptions.Length; i++)
                {
                    var distinctUnitsDescription = distinctUnitsDescriptions[i];

                    if (recordedDataSetEntry.GetUnits().Any(x => x.GetUnitsDescription() == distinctUnitsDescription))
                        continue;

                    throw new AtfxException("UnitsDescription is missing from the required list");
                }

                var dataSetLocalColumns = compDataContainers.GetLocalColumns();
                var dataSetMeasurementQuantities = compDataContainers.GetMeasurementQuantities();
                var dataSetChannels = compDataContainers.GetChannels();
                var dataSetObdiiPids = compDataContainers.GetObdiiPids();

                foreach (var localColumn in dataSetLocalColumns)
                {
                    // All local columns of all data sets point to the single sub matrix.
                    localColumn.SetSubmatrixIds(new SingleItemList<int>(subMatrix.Id));
                }

                localColumns.AddRange(dataSetLocalColumns);

                var quantity = new QuantityElement(recordedDataSet.QuantityName,
                    recordedDataSet.QuantityDescription, idTracker);

                NvhBoxElement nvhBox = null;

                if (!string.IsNullOrWhiteSpace(recordedDataSet.NvhBoxName))
                {
                    nvhBox = new NvhBoxElement(recordedDataSet, idTracker);
                }

                foreach (var measurementQuantity in dataSetMeasurementQuantities)
                {
                    measurementQuantity.SetParameterSetIds(new SingleItemList<int>(parameterSet.Id));
                    measurementQuantity.SetMeasurement(measurement.Id);
                    measurementQuantity.SetQuantity(quantity.Id);
                }

                quantity.SetMeasurementIds(dataSetMeasurementQuantities.Select(x => x.Id));

                measurementQuantities.AddRange(dataSetMeasurementQuantities);

                if (nvhBox is not null)
                {
                    foreach (var channel in dataSetChannels)
                    {
                        channel.SetScope(scope.Id);
                        channel.SetIndependent(nvhBox.Id);
                    }

                    nvhBox.SetTransformationMatrixSorIndex(scope.Id);
                    nvhBox.SetSensorSettingIds(dataSetChannels.Select(x => x.Id));
                    nvhBox.SetRefLocationSorIndex(testEquipment.Id);

                    nvhBoxes.Add(nvhBox);
                }

                channels.AddRange(dataSetChannels);

                // OBD PID elements get the scan tool id only when a tool exists; they are
                // collected either way.
                if (obdiiScanTool is not null)
                {
                    foreach (var obdiiPid in dataSetObdiiPids)
                    {
                        obdiiPid.SetUpperBound(obdiiScanTool.Id);
                    }
                }

                obdiiPids.AddRange(dataSetObdiiPids);
                quantities.Add(quantity);
            }

            if (obdiiScanTool is not null)
            {
                obdiiScanTool.SetPidIds(obdiiPids.Select(x => x.Id));
            }

            // The nvhBoxIds query is lazy but reads a list that is no longer changed, so both
            // setters see the same ids.
            var nvhBoxIds = nvhBoxes.Select(x => x.Id);
            testEquipment.SetDeviceIds(nvhBoxIds);
            scope.SetMeasurementIds(nvhBoxIds);
            scope.SetOrderSequenceIds(channels.Select(x => x.Id));

            // Requires at least one local column across all data sets, because Max throws on an
            // empty sequence. With columns of 100 and 250 items, the value set is 249.
            subMatrix.SetStartIndex(localColumns.Select(x => x.GetDataItemCount()).Max() - 1);
            subMatrix.SetQuantityIds(localColumns.Select(x => x.Id));

            var measurementQuantityIds = measurementQuantities.Select(x => x.Id);
            measurement.SetMeasurementQuantityIds(measurementQuantityIds);
            parameterSet.SetChildIds(measurementQuantityIds);
            measurement.SetSubMatrixIds(new SingleItemList<int>(subMatrix.Id));

            // Each unit collects the ids of the channels and measurement quantities whose unit id
            // is its own. OBD PIDs are matched by their lower bound, which LoadRecordedData sets
            // to the unit id.
            foreach (var unit in recordedDataSetEntry.GetUnits())
            {
                var unitId = unit.Id;
                unit.SetEngUnitsUsedInRawDataIds(channels.Where(x => x.GetUnit() == unitId).Select(x => x.Id));
                unit.SetEngUnitsUsedInSubmatrixIds(measurementQuantities.Where(x => x.GetUnit() == unitId).Select(x => x.Id));
                unit.SetEngUnitsUsedInXyDataIds(obdiiPids.Where(x => x.GetLowerBound() == unitId).Select(x => x.Id));
            }

            // This order is the order of the elements inside the atfxFile node. The nine fixed
            // elements come first, then the optional scan tool and the per-data-set collections.
            var validElementsXml = new List<ElementBase>(9)
            {
                environment,
                nvhTest,
                measurement,
                vehicle,
                customerDetails,
                testEquipment,
                engineRpm,
                scope,
                parameterSet
            };

            if (obdiiScanTool != null)
            {
                validElementsXml.Add(obdiiScanTool);
            }

            validElementsXml.AddRange(nvhBoxes);
            validElementsXml.AddRange(channels);
            validElementsXml.AddRange(obdiiPids);
            validElementsXml.AddRange(localColumns);
            validElementsXml.Add(subMatrix);
            validElementsXml.AddRange(measurementQuantities);
            validElementsXml.AddRange(quantities);
            validElementsXml.AddRange(recordedDataSetEntry.GetUnits());
            validElementsXml.AddRange(recordedDataSetEntry.GetPhysicalDimensions());
            validElementsXml.AddRange(gears);
            validElementsXml.AddRange(parameters);
            
            return validElementsXml;
        }

        /// <summary>
        /// Merges descriptions from all data sets. Distinct removes duplicates using
        /// UnitsDescription's own equality, so a unit used by several sets yields one unit element.
        /// </summary>
        private static UnitsDescription[] GetDistinctUnitsDescriptionsFromRecordedData(
            IEnumerable<RecordedDataSet> recordedDataSets)
        {
            var distinctUnitsDescriptions = new List<UnitsDescription>();

            foreach (var recordedDataSet in recordedDataSets)
            {
                var rdsDistinctUnitsDescription = recordedDataSet.GetDistinctUnitsDescriptions();

                distinctUnitsDescriptions.AddRange(rdsDistinctUnitsDescription);
            }

            return distinctUnitsDescriptions.Distinct().ToArray();
        }

        /// <summary>
        /// Returns units and physical dimensions added in pairs, so index i in one list belongs
        /// with index i in the other.
        /// </summary>
        private static ItemPairs GetRecordedDataSetEntry(IEnumerable<UnitsDescription> unitsDescriptions, NvhData inputData,
                IdTracker idTracker)
        {
            var unitInfo = new List<UnitElement>();
            var physicalDimensions = new List<PhysicalDimensionElement>();

            foreach (var unitsDescription in unitsDescriptions)
            {
                UnitElement unitInfo1 = null;
                PhysicalDimensionElement physicalDimension1 = null;

                // Fixed unit types take their short name, factor and offset from the matching unit
                // info on inputData. Each pairs it with a named physical dimension.
                switch (unitsDescription.UnitType)
                {
                    case AtfxEnums.UnitType.Acceleration:
                        var accelerationUnitInfo = inputData.AccelerationUnitInfo;

                        unitInfo1 = new UnitElement(accelerationUnitInfo.UnitShortName, accelerationUnitInfo.Factor,
                            accelerationUnitInfo.Offset, unitsDescription, idTracker);
                        physicalDimension1 = new PhysicalDimensionElement("berm_global_aps", idTracker, 
                            1, 0, -2, 0, 0, 0, 0, 0);
                        break;
                    case AtfxEnums.UnitType.AngularSpeed:
                        var rpmUnitInfo = inputData.RpmUnitInfo;
                        unitInfo1 = new UnitElement(rpmUnitInfo.UnitShortName, rpmUnitInfo.Factor, rpmUnitInfo.Offset,
                            unitsDescription, idTracker);
                        physicalDimension1 = new PhysicalDimensionElement("berm_rpm_aps", idTracker,
                            0, 0, -1, 0, 0, 0, 0, 1);
                        break;
                    case AtfxEnums.UnitType.Pressure:
                        var soundPressureUnitInfo = inputData.SoundPressureUnitInfo;
                        unitInfo1 = new UnitElement(soundPressureUnitInfo.UnitShortName,
                            soundPressureUnitInfo.Factor, soundPressureUnitInfo.Offset, unitsDescription, idTracker
                            );
                        physicalDimension1 = new PhysicalDimensionElement("berm_sound_pressure_aps", idTracker, 
                            -1, 1, -2, 0, 0, 0, 0, 0);
                        break;
                    case AtfxEnums.UnitType.Speed:
                        var speedUnitInfo = inputData.SpeedUnitInfo;
                        unitInfo1 = new UnitElement(speedUnitInfo.UnitShortName, speedUnitInfo.Factor,
                            speedUnitInfo.Offset, unitsDescription, idTracker);
                        physicalDimension1 = new PhysicalDimensionElement("berm_speed_aps", idTracker,
                            1, 0, -1, 0, 0, 0, 0, 0);
                        break;
                    case AtfxEnums.UnitType.Time:
                        var timeUnitInfo = inputData.TimeUnitInfo;

                        unitInfo1 = new UnitElement(timeUnitInfo.UnitShortName, timeUnitInfo.Factor, timeUnitInfo.Offset, unitsDescription, idTracker);
                        physicalDimension1 = new PhysicalDimensionElement("berm_time_aps", idTracker,
                            0, 0, 1, 0, 0, 0, 0, 0);
                        break;
                    case AtfxEnums.UnitType.Gear:
                        var gearUnitInfo = inputData.GearUnitInfo;
                        unitInfo1 = new UnitElement(gearUnitInfo.UnitShortName, gearUnitInfo.Factor, gearUnitInfo.Offset,
                            unitsDescription, idTracker);
                        physicalDimension1 = new PhysicalDimensionElement("berm_gear_aps", idTracker,
                            0, 0, 0, 0, 0, 0, 0, 0);
                        break;
                    // OBD units are named from the symbol and PID, with factor 1 and offset 0. For
                    // example, symbol "kPa" and PID 11 give "kPa_obdii_11_unit" and dimension
                    // "berm_obd_11_aps".
                    case AtfxEnums.UnitType.Obdii:
                        var unitShortName = $"{unitsDescription.UnitsSymbol}_obdii_{unitsDescription.ObdiiPid}_unit";
                        unitInfo1 = new UnitElement(unitShortName, 1, 0, unitsDescription, idTracker);
                        var name = $"berm_obd_{unitsDescription.ObdiiPid}_aps";
                        physicalDimension1 = new PhysicalDimensionElement(name, idTracker, 0, 0, 0, 0, 0,
                            0, 0, 0);
                        break;
                }

                // A unit type not listed in the switch leaves both null and is dropped here,
                // without an error.
                if (unitInfo1 is null || physicalDimension1 is null)
                    continue;

                // Each dimension lists only its own unit.
                physicalDimension1.SetUnitIds(new SingleItemList<int>(unitInfo1.Id));
                // Each unit is set as its own base unit.
                unitInfo1.SetBaseUnitId(unitInfo1.Id);

                unitInfo.Add(unitInfo1);
                physicalDimensions.Add(physicalDimension1);
            }

            return new ItemPairs(unitInfo, physicalDimensions);
        }

        /// <summary>
        /// Turns each component into a local column and a measurement quantity. A component with an
        /// OBD PID id also gets an OBD PID element. Other components get a channel unless they are
        /// time data. Time data therefore yields only a column and a quantity.
        /// </summary>
        private static ItemCollections LoadRecordedData(
            IEnumerable<IComponentData> componentDataList, FileStream compDataFile, IdTracker idTracker, IndependentFlag independentFlag, AxisType axisType,
            ItemPairs unitInfoApsAndObdiiPid, UnitType unitOfRecordedDataObject)
        {
            var localColumnList = new List<LocalColumnElement>();
            var measurementList = new List<MeasurementQuantityElement>();
            var channelList = new List<ChannelElement>();
            var obdiiPidList = new List<ObdiiPidElement>();

            foreach (var componentData in componentDataList)
            {
                // The column receives the supplemental data stream along with the axis settings of
                // its data set.
                var localColumn = new LocalColumnElement(componentData, compDataFile, idTracker,
                    independentFlag, axisType);
                var measurementQuantity = new MeasurementQuantityElement(componentData, idTracker);

                // The description is resolved with the data set's unit type and must equal one
                // built in GetRecordedDataSetEntry.
                var unitsDescription = componentData.GetUnitsDescription(unitOfRecordedDataObject);
                var unitInfo = unitInfoApsAndObdiiPid.GetUnits().FirstOrDefault(unitInfo1 =>
                    unitInfo1.GetUnitsDescription() == unitsDescription);

                // Reached when the description was dropped from the unit list or never collected;
                // the whole save then fails.
                if (unitInfo == null)
                {
                    throw new AtfxException("No Matching units from aps xml");
                }

                measurementQuantity.SetUnit(unitInfo.Id);

                // The OBD PID check comes first, so a component with an OBD PID id is never given
                // a channel.
                if (componentData.ObdiiPidId != null)
                {
                    measurementQuantity.SetIsObdiiPid(true);

                    var obdiiPid = new ObdiiPidElement(componentData, idTracker);
                    // The lower bound holds the unit id; GenerateElementsXml matches units to OBD
                    // PIDs through this value.
                    obdiiPid.SetLowerBound(unitInfo.Id);
                    obdiiPidList.Add(obdiiPid);
                    obdiiPid.SetScale(measurementQuantity.Id);
                    // The same setter is used for an OBD PID id and a channel id; SetIsObdiiPid
                    // records which kind it holds.
                    measurementQuantity.SetChannelOrObdiiPid(obdiiPid.Id);
                }
                else if (!componentData.IsTimeData)
                {
                    measurementQuantity.SetIsObdiiPid(false);

                    var channel = new ChannelElement(componentData.Name, idTracker);
                    channel.SetUnit(unitInfo.Id);
                    measurementQuantity.SetChannelOrObdiiPid(channel.Id);
                    channel.SetMeasurementQuantity(measurementQuantity.Id);
                    channelList.Add(channel);
                }

                // Column and measurement quantity point to each other's ids.
                localColumn.SetAoeColumnsId(measurementQuantity.Id);
                measurementQuantity.SetLocalColumns(localColumn.Id);
                localColumnList.Add(localColumn);
                measurementList.Add(measurementQuantity);
            }

            return new ItemCollections(localColumnList, measurementList, channelList, obdiiPidList);
        }
        
        /// <summary>
        /// Numbers gears from 1, so ratios [3.5, 2.1] give "gear_1" with index 1 and value 3.5,
        /// then "gear_2" with index 2 and value 2.1. Every gear is linked to parentId.
        /// </summary>
        private static List<ElementBase> GenerateGearsDescription(IEnumerable<double> gearRatios, int parentId, IdTracker idTracker)
        {
            var gears = new List<ElementBase>();

            // Reuses the sequence when it is already an array, avoiding a second enumeration or
            // copy.
            var gearRatiosArray = gearRatios as double[] ?? gearRatios.ToArray();
            for (int i = 0; i < gearRatiosArray.Length; i++)
            {
                const string shortName = "gear_";

                var shortNamei = shortName + (i+1).ToString();
                var value = gearRatiosArray[i];
                var gear = new GearRatioElement(shortNamei, i + 1, value, idTracker);
                gear.SetAouAnyId(parentId);
                gears.Add(gear);
            }

            return gears;
        }

        /// <summary>
        /// Optional metadata entries are omitted when null or empty; Date is always written.
        /// ExportedBy is written as "User" and Exporter as "exported_by".
        /// </summary>
        private static XElement GenerateAtfxFileMetaDataElement(DateTime now, AtfxFileMetaData fileMetaData)
        {
            var xmlFileElements = new List<object>();

            if (!string.IsNullOrEmpty(fileMetaData.ExportedBy))
            {
                xmlFileElements.Add(new XElement("User", fileMetaData.ExportedBy));
            }

            if(!string.IsNullOrEmpty(fileMetaData.Exporter))
            {
                xmlFileElements.Add(new XElement("exported_by", fileMetaData.Exporter));
            }

            // The timestamp is converted to the format produced by
            // AtfxTypeConversion.ConvertDateTimeToTDate.
            xmlFileElements.Add(new XElement("Date", AtfxTypeConversion.ConvertDateTimeToTDate(now)));

            if (!string.IsNullOrEmpty(fileMetaData.ExporterVersion))
            {
                xmlFileElements.Add(new XElement("ExportedByVersion", fileMetaData.ExporterVersion));
            }
            
            if (!string.IsNullOrEmpty(fileMetaData.ShortDescription))
            {
                xmlFileElements.Add(new XElement("ShortDescription", fileMetaData.ShortDescription));
            }

            if (!string.IsNullOrEmpty(fileMetaData.LongDescription))
            {
                xmlFileElements.Add(new XElement("LongDescription", fileMetaData.LongDescription));
            }
            
            return new XElement("file", xmlFileElements.ToArray());
        }

        /// <summary>
        /// Every named element in the root and files sections goes through AtfxHelper.NewXElement,
        /// passing content and attributes unchanged.
        /// </summary>
        private static XElement CreateXElement(string elementName, params object[] subElementsAndAttributes)
        {
            return AtfxHelper.NewXElement(elementName, subElementsAndAttributes);
        }
    }
}
