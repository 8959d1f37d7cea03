/*
 * A vehicle's drive chain: engine, model, transmission and type, plus front and rear tyres that
 * may be null. PowertrainChanged and TireChanged report edits. Validate returns a string, and
 * CopyFrom takes another powertrain. ReadXml needs a tyre correction factor lookup, and output
 * goes to XML or binary.
 */
using System;
using System.IO;
using System.Xml;
using NoiseVibrationHarshness.DataTypes;

namespace NoiseVibrationHarshness.VehicleDetails;

public interface IPowertrain
{
    event EventHandler? PowertrainChanged;

    event EventHandler<PowertrainChangedEventArgs>? TireChanged;

    Engine Engine { get; }

    Tire? FrontTire { get; set; }

    Model Model { get; }

    Tire? RearTire { get; set; }

    Transmission Transmission { get; }

    PowertrainType Type { get; }

    string Validate();

    void CopyFrom(IPowertrain source);

    void ReadXml(XmlElement reader, TireCorrectionFactorsLookup tireCorrectionFactorsLookup);

    void WriteBinary(BinaryWriter writer);

    void WriteXml(XmlWriter writer);
}
