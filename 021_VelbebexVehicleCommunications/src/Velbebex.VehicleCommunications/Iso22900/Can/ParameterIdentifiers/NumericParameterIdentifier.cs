/*
 * Immutable description of a numeric parameter identifier: a service byte, identifier, identifier
 * and response sizes, an optional mask and a scaling formula. Response bytes are turned into a
 * double through ConvertResponse, which Converter exposes as a SpanConverter<double>. Every
 * property except UniqueResponseIdentifier can be set only at construction or through an init
 * accessor. UniqueResponseIdentifier stays writable, and its default is Protocol.NonSpecific.
 */
using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;

public partial record NumericParameterIdentifier : IParameterIdentifier<double>
{
    public NumericParameterIdentifier(byte Service, int Identifier, int IdentifierSize, int ResponseSize, int IdentifierMask = 0, string ScalingFormula = "")
    {
        service = Service;
        identifier = Identifier;
        identifierSize = IdentifierSize;
        responseSize = ResponseSize;
        identifierMask = IdentifierMask;
        scalingFormula = ScalingFormula;
    }
    
    public byte Service
    {
        get => service;
        init => service = value;
    }
    
    public int Identifier
    {
        get => identifier;
        init => identifier = value;
    }
    
    public int IdentifierSize
    {
        get => identifierSize;
        init => identifierSize = value;
    }
    
    public int ResponseSize
    {
        get => responseSize;
        init => responseSize = value;
    }
    
    public int IdentifierMask
    {
        get => identifierMask;
        init => identifierMask = value;
    }
    
    public string ScalingFormula
    {
        get => scalingFormula;
        init => scalingFormula = value;
    }
    
    /// <summary>
    /// Takes the same inputs in a different order: the scaling formula is required, and the mask
    /// moves to the end. It chains to the primary constructor, then sets UniqueResponseIdentifier.
    /// </summary>
    public NumericParameterIdentifier(byte service, int identifier, int identifierSize, int responseSize, string scalingFormula, uint uniqueResponseIdentifier, int identifierMask = 0)
        : this(service, identifier, identifierSize, responseSize, identifierMask, scalingFormula)
    {
        UniqueResponseIdentifier = uniqueResponseIdentifier;
    }

    /// <summary>
    /// Each read wraps ConvertResponse in a SpanConverter&lt;double&gt; delegate, so callers can
    /// convert a response without a reference to the record.
    /// </summary>
    public SpanConverter<double> Converter => ConvertResponse;

    public uint UniqueResponseIdentifier
    {
        get => uniqueResponseIdentifier;
        set => uniqueResponseIdentifier = value;
    }

    /// <summary>
    /// Replaces the record's generated text. Service is written in decimal and Identifier in hex,
    /// so service 1 with identifier 12 gives "Service 1 : C (...)". The mask and
    /// UniqueResponseIdentifier are left out.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Service ");
        sb.Append(Service);
        sb.Append(" : ");
        sb.Append(Identifier.ToString("X"));
        sb.Append(" (");
        sb.Append(IdentifierSize);
        sb.Append(", ");
        sb.Append(ResponseSize);
        sb.Append(", ");
        sb.Append(ScalingFormula);
        sb.Append(")");
        return sb.ToString();
    }
	
	/// <summary>
	/// Returns the six primary-constructor values in constructor order. UniqueResponseIdentifier is
	/// not included.
	/// </summary>
	public void Deconstruct(out byte Service, out int Identifier, out int IdentifierSize, out int ResponseSize, out int IdentifierMask, out string ScalingFormula)
	{
    	Service = this.Service;
    	Identifier = this.Identifier;
    	IdentifierSize = this.IdentifierSize;
    	ResponseSize = this.ResponseSize;
    	IdentifierMask = this.IdentifierMask;
    	ScalingFormula = this.ScalingFormula;
	}
	
	private readonly byte service;
	private readonly int identifier;
	private readonly int identifierSize;
	private readonly int responseSize;
	private readonly int identifierMask;
	private readonly string scalingFormula;
	private uint uniqueResponseIdentifier = Files.ModuleDescriptionFile.Protocol.NonSpecific;
}
