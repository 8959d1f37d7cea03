/*
 * Holds a vehicle's model, engine, transmission and front and rear tires as one configuration, and
 * can build it from a versioned binary stream or an XML element. It writes the same parts back out
 * in a fixed order, checks the required fields and copies from another configuration. Change
 * events from the model, engine and transmission, and from tire replacement, are all re-raised as
 * one PowertrainChanged event with this object as sender.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace NoiseVibrationHarshness.VehicleDetails;

public partial class Powertrain : IPowertrain
{
	private Tire _frontTire;

	private Tire _rearTire;

	private readonly Model _model;

	private readonly Engine _engine;

	private readonly Transmission _transmission;

	public event EventHandler? PowertrainChanged;

	public event EventHandler<PowertrainChangedEventArgs>? TireChanged;

	public Model Model => _model;

	public Engine Engine => _engine;

	public Transmission Transmission => _transmission;

	public Tire FrontTire
	{
		get
		{
			return _frontTire;
		}
		set
		{
			SetProperty(ref _frontTire, value);
		}
	}

	public Tire RearTire
	{
		get
		{
			return _rearTire;
		}
		set
		{
			SetProperty(ref _rearTire, value);
		}
	}

	public Powertrain(Settings.VibrationSettings vibrationSettings)
		: this(vibrationSettings.TireCorrectionFactorLookup)
	{
	}

	public Powertrain(Model model, Engine engine, Transmission transmission, Tire frontTire, Tire rearTire)
	{
		_model = model;
		_frontTire = frontTire;
		_rearTire = rearTire;
		_engine = engine;
		_transmission = transmission;
		AttachEvents();
	}

	/// <summary>
	/// Fields are read in the same order WriteBinary writes them. Older streams lack some tire
	/// data: for example, minor 9 reads a front tire with its correction factor, builds a default
	/// rear tire from the lookup, and then reads pulley values after the tires.
	/// </summary>
	public Powertrain(BinaryReader reader, int minor, Settings.NvhFileVersion fileVersion, DataTypes.TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
	{
		_model = new Model(reader);
		_engine = new Engine(reader, minor, fileVersion);
		_transmission = new Transmission(reader, minor, fileVersion);
		_frontTire = ((minor >= 8) ? new Tire(reader, minor >= 9, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup));
		_rearTire = ((minor >= 10) ? new Tire(reader, includeCorrectionFactor: true, tireCorrectionFactorsLookup) : new Tire(tireCorrectionFactorsLookup));
		// For minor 8 to 10 the pulley values come after the tires, so they can only be read once
		// both tire steps are done.
		if (minor >= 8 && minor < 11)
		{
			_engine.PulleyValues.ReadBinary(reader, fileVersion);
		}
		AttachEvents();
	}

	public Powertrain(XmlElement reader, DataTypes.TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
	{
		_model = new Model(reader);
		_engine = new Engine(reader);
		_transmission = new Transmission(reader);
		_frontTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Front);
		_rearTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Rear);
		// Events are attached last, once every part is assigned.
		AttachEvents();
	}

	public virtual PowertrainType Type => PowertrainType.Undefined;

	/// <summary>
	/// Returns the first failing message in the order make, model name, model code; if all three
	/// are set, the result of the gear-ratio check is returned.
	/// </summary>
	public virtual string? Validate()
	{
		if (string.IsNullOrEmpty(Model.Make))
		{
			return Properties.Resources.Powertrain_TheVehicleMakeFieldIsEmpty;
		}
		if (string.IsNullOrEmpty(Model.Name))
		{
			return Properties.Resources.Powertrain_TheVehicleModelFieldIsEmpty;
		}
		if (string.IsNullOrEmpty(Model.Code))
		{
			return Properties.Resources.Powertrain_TheModelCodeFieldIsEmpty;
		}
		return Transmission.ValidateGearRatios();
	}

	/// <summary>
	/// Model, engine and transmission are copied into the existing parts, while tires go through
	/// the setters, so TireChanged fires when a tire differs.
	/// </summary>
	public void CopyFrom(IPowertrain source)
	{
		Model.CopyFrom(source.Model);
		Engine.CopyFrom(source.Engine);
		Transmission.CopyFrom(source.Transmission);
		FrontTire = source.FrontTire;
		RearTire = source.RearTire;
	}

	public void WriteBinary(BinaryWriter writer)
	{
		Model.WriteBinary(writer);
		Engine.WriteBinary(writer);
		Transmission.WriteBinary(writer);
		FrontTire.WriteBinary(writer);
		RearTire.WriteBinary(writer);
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("Configuration");
		PowertrainEqualityComparer comparer = new PowertrainEqualityComparer();
		// The attribute stores the comparer's hash, formatted with invariant culture so its text
		// doesn't depend on the machine's locale.
		writer.WriteAttributeString("Configuration", comparer.GetHashCode(this).ToString(CultureInfo.InvariantCulture));
		Model.WriteXml(writer);
		Engine.WriteXml(writer);
		Transmission.WriteXml(writer);
		FrontTire.WriteXml(writer);
		RearTire.WriteXml(writer);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Unlike the XML constructor, this updates the existing parts in place, and the tires pass
	/// through the setters so a change is announced.
	/// </summary>
	public void ReadXml(XmlElement reader, DataTypes.TireCorrectionFactorsLookup tireCorrectionFactorsLookup)
	{
		_model.ReadXml(reader);
		_engine.ReadXml(reader);
		_transmission.ReadXml(reader);
		FrontTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Front);
		RearTire = Tire.ReadSingleTireXml(reader, tireCorrectionFactorsLookup, TirePosition.Rear);
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder(Model.Make).Append(';').Append(Model.Name)
			.Append(';')
			.Append(Model.Code)
			.Append(';')
			.Append(Transmission.Code)
			.Append(';')
			.Append(Engine.Code)
			.Append(';')
			.Append(Engine.CylinderCount);
		// One field per gear, so the number of fields depends on the gear count; doubles are
		// formatted with the current culture.
		foreach (double gearRatio in Transmission.GearRatios)
		{
			stringBuilder.Append(';').Append(gearRatio);
		}
		return stringBuilder.Append(';').Append(Transmission.FinalDriveRatio1to4).Append(';')
			.Append(Transmission.FinalDriveRatio5to6)
			.Append(';')
			.Append(Transmission.TransferRatio)
			.Append(';')
			.Append(Transmission.DifferentialRatio)
			.ToString();
	}

	private void SetProperty<T0>(ref T0? property, T0 value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
	{
		// Returns early when both values are null or the old value equals the new one; for
		// example, replacing a null tire with a real one stores it and raises TireChanged named
		// after the calling property.
		if ((property != null || value == null) && (property == null || property.Equals(value)))
		{
			return;
		}
		property = value;
		this.TireChanged?.Invoke(this, new PowertrainChangedEventArgs(propertyName));
	}

	private void AttachEvents()
	{
		Model.ModelChanged += Model_PowertrainChanged;
		Transmission.TransmissionChangedLegacy += Model_PowertrainChanged;
		Engine.EngineChangedLegacy += Model_PowertrainChanged;
		// Subscribing to its own TireChanged makes tire replacement also surface as
		// PowertrainChanged.
		TireChanged += Model_PowertrainChanged;
	}

	private void Model_PowertrainChanged(object? sender, EventArgs e)
	{
		this.PowertrainChanged?.Invoke(this, e);
	}
}
