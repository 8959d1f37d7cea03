using QuavoRix;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public class EvaluatedDidResponse
{
	private readonly string valueText;

	private readonly double valueNumeric;

	public EvaluatedDidResponse(object value, DidEvaluationError error, ValueInDidResponse valueInResponse)
	{
		valueOriginallyAssigned = value;
		errorDuringEvaluation = error;
		this.valueInDidResponse = valueInResponse;
		valueText = value.ToString();
		valueNumeric = 0.0;

		if (ValueInDidResponse.Units.IsNotEmpty())
		{
			valueText += " " + this.ValueInDidResponse.Units.Trim();
		}

		if (value is double)
		{
			double valueAsDouble = (double)value;
			valueNumeric = valueAsDouble;
		}
		else if (value is float)
		{
			float valueAsFloat = (float)value;
			valueNumeric = valueAsFloat;
		}
		else if (value is long)
		{
			long valueAsLong = (long)value;
			valueNumeric = valueAsLong;
		}
		else if (value is Boolean)
		{
			bool valueAsBoolean = (bool)value;
			valueNumeric = valueAsBoolean ? 1.0 : 0.0;
		}
		else if (value is Int64)
		{
			Int64 valueAsInt64 = (Int64)value;
			valueNumeric = valueAsInt64;
		}
		else if (value is UInt32)
		{
			UInt32 valueAsUInt32 = (UInt32)value;
			valueNumeric = valueAsUInt32;
		}
		else if (value is UInt64)
		{
			UInt64 valueAsUInt64 = (UInt64)value;
			valueNumeric = valueAsUInt64;
		}
		else if (value is char)
		{
			char valueAsChar = (char)value;
			valueNumeric = valueAsChar;
		}

	}


	public double AsNumericValue
	{
		get
		{
			return valueNumeric;
		}
	}


	private readonly object? valueOriginallyAssigned;


	public object? Value
	{
		get
		{
			return valueOriginallyAssigned;
		}
	}


	private readonly DidEvaluationError errorDuringEvaluation;

	public DidEvaluationError Error
	{
		get
		{
			return errorDuringEvaluation;
		}
	}


	private readonly ValueInDidResponse valueInDidResponse;

	public ValueInDidResponse ValueInDidResponse
	{
		get { return valueInDidResponse; }
	}


	public string Units
	{
		get { return this.ValueInDidResponse.Units; }
	}


	public string Type
	{
		get { return this.ValueInDidResponse.Type; }
	}





	public bool EvaluatedSuccessfully
	{
		get
		{
			return Error == DidEvaluationError.Successful;
		}
	}




	public override string ToString()
	{
		return valueText;
	}
}
