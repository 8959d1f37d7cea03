using System;
using System.Linq;
using System.Text;
using Flee.PublicTypes;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using QuavoRix;
using System.Globalization;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Common;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Collections;
using Velbebex.Numerics;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;


namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
	{   // Namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices

	/// <summary>
	/// One value taken from a DID response, read from a definition node. It is decoded by a user
	/// formula or a generated bit formula, or else read as ASCII text. A numeric result may then
	/// pass through a scaling formula. Evaluation writes into contexts held by the instance, so
	/// calls on one instance should not overlap.
	/// </summary>
	public class ValueInDidResponse
		{   // Class ValueInDidResponse

		#region Constants

		private const string English_US_Culture = "en-US";

		#endregion Constants

		#region Private and protected member variables

		private readonly int instanceStartByteOffset;
		private bool instanceHasExpressionBeenCompiled;
		private ExpressionContext instanceExpressionContext;
		private string[] instanceVariablesInAdvancedFormula;
		private IDynamicExpression instanceAdvancedFormulaDynamicExpression;
		private bool instanceAdvancedFormulaFailedToCompile;
		private bool instanceHasScalingFormulaBeenCompiled;
		private ExpressionContext instanceScalingFormulaExpressionContext;
		private string[] instanceVariablesInScalingFormula;
		private IDynamicExpression instanceScalingFormulaDynamicExpression;
		private bool instanceScalingFormulaFailedToCompile;
		private readonly NamedNode instanceValueInResponseNode;
		private readonly string instanceName;
		private readonly int? instanceSizeInBytes;
		private readonly string instanceUserSpecifiedAdvancedFormula;
		private readonly string instanceAutomaticallyGeneratedAdvancedFormula;
		private readonly string instanceUnits;
		private readonly CultureInfo instanceUserSpecifiedAdvancedFormulaCulture;
		private readonly CultureInfo instanceScalingFormulaCulture;
		private readonly CultureInfo instanceAutomaticallyGeneratedAdvancedFormulaCulture;
		private string instanceType;
		private readonly ByteOrder? instanceByteOrder;
		private readonly int? instanceBitPosition;
		private readonly int? instanceNumberOfBits;
		private readonly bool? instanceIsSignedValue;
		private readonly string instanceScalingFormula;

		#endregion // Private and protected member variables

		#region Constructors

		public ValueInDidResponse(
			NamedNode valueInResponseNode)
			{   // ValueInDidResponse
			this.instanceValueInResponseNode = valueInResponseNode;
			ChildNodes childNodes = valueInResponseNode.ChildNodes;
			this.instanceName =
				childNodes.GetNodeValue(StringTable.Lookup(6075))
				??
				string.Empty;
			string startByteOffsetText =
				childNodes.GetNodeValue(StringTable.Lookup(6048))
				??
				StringTable.Lookup(5968);
			// Hex or decimal text is accepted, and negative offsets are rejected. An absent offset
			// uses a default text from the string table, which passes through the same check.
			if (!IBinaryIntegerExtensions.TryParseHexOrDecimal<int>(
					startByteOffsetText,
					out this.instanceStartByteOffset) ||
				this.instanceStartByteOffset < 0)
				{   // Start offset is unusable
				throw
					new VehicleTypeDefinitionInvalidException(
						StringTable.Lookup(5970) +
						startByteOffsetText +
						StringTable.Lookup(6013));
				}   // Start offset is unusable
			this.instanceSizeInBytes = null;
			string sizeInBytesText =
				childNodes.GetNodeValue(StringTable.Lookup(6015));
			if (sizeInBytesText != null)
				{   // A size was given
				if (!IBinaryIntegerExtensions.TryParseHexOrDecimal<int>(
						sizeInBytesText,
						out int sizeInBytes))
					{   // Size is unusable
					throw
						new VehicleTypeDefinitionInvalidException(
							StringTable.Lookup(5987) +
							sizeInBytesText +
							StringTable.Lookup(6013));
					}   // Size is unusable
				this.instanceSizeInBytes = sizeInBytes;
				}   // A size was given
			this.instanceUserSpecifiedAdvancedFormula =
				childNodes.GetNodeValue(StringTable.Lookup(5945))
				??
				childNodes.GetNodeValue(StringTable.Lookup(6576));
			this.instanceUnits =
				childNodes.GetNodeValue(StringTable.Lookup(6584))
				??
				string.Empty;
			this.Type =
				childNodes.GetNodeValue(StringTable.Lookup(6566))
				??
				string.Empty;
			// This culture stays null unless a user formula exists. AdvancedFormulaCulture relies
			// on that null to fall back to the automatic culture.
			this.instanceUserSpecifiedAdvancedFormulaCulture = null;
			if (this.UserSpecifiedAdvancedFormula != null)
				{   // Determine the culture of the user-specified formula
				this.instanceUserSpecifiedAdvancedFormulaCulture =
					new CultureInfo(StringTable.Lookup(6421));
				string cultureText =
					childNodes.GetNodeValue(StringTable.Lookup(6414))
					??
					childNodes.GetNodeValue(StringTable.Lookup(6437));
				if (cultureText != null)
					{   // A culture was given
					try
						{   // Create the culture
						this.instanceUserSpecifiedAdvancedFormulaCulture =
							new CultureInfo(cultureText.Trim());
						}   // Create the culture
					catch (CultureNotFoundException)
						{   // Unknown culture
						throw
							new VehicleTypeDefinitionInvalidException(
								StringTable.Lookup(6356) +
								cultureText +
								StringTable.Lookup(6013));
						}   // Unknown culture
					}   // A culture was given
				}   // Determine the culture of the user-specified formula
			this.instanceByteOrder =
				ParseByteOrder(
					childNodes.GetNodeValue(StringTable.Lookup(6174)));
			string bitPositionText =
				childNodes.GetNodeValue(StringTable.Lookup(7062));
			int bitPosition = 0;
			// Text that does not parse leaves BitPosition null rather than throwing. The same
			// holds for the bit count and signedness below.
			if (bitPositionText != null &&
				int.TryParse(
					StringTools.RemoveWhitespace(bitPositionText),
					out bitPosition))
				{   // Bit position given
				this.instanceBitPosition = bitPosition;
				}   // Bit position given
			string numberOfBitsText =
				childNodes.GetNodeValue(StringTable.Lookup(7102));
			int numberOfBits = 0;
			if (numberOfBitsText != null &&
				int.TryParse(
					StringTools.RemoveWhitespace(numberOfBitsText),
					out numberOfBits))
				{   // Number of bits given
				this.instanceNumberOfBits = numberOfBits;
				}   // Number of bits given
			string isSignedValueText =
				childNodes.GetNodeValue(StringTable.Lookup(6936));
			bool isSignedValue = false;
			if (isSignedValueText != null &&
				BooleanTools.TryParseAsBoolean(
					StringTools.RemoveWhitespace(isSignedValueText),
					out isSignedValue))
				{   // Signedness given
				this.instanceIsSignedValue = isSignedValue;
				}   // Signedness given
			this.instanceAutomaticallyGeneratedAdvancedFormulaCulture =
				new CultureInfo(StringTable.Lookup(6421));
			// This must stay after every field it reads is set: size, signedness, byte order, bit
			// position, bit count and the automatic culture from the line above. It runs only when
			// no user formula exists, so a user formula always wins and the automatic one stays
			// null.
			if (this.UserSpecifiedAdvancedFormula == null)
				{   // Build the formula from the bit definitions
				this.instanceAutomaticallyGeneratedAdvancedFormula =
					this.GetAutomaticallyGeneratedAdvancedFormula();
				}   // Build the formula from the bit definitions
			this.instanceScalingFormula =
				childNodes.GetNodeValue(StringTable.Lookup(6913));
			this.instanceScalingFormulaCulture = null;
			if (this.ScalingFormula != null)
				{   // Determine the culture of the scaling formula
				this.instanceScalingFormulaCulture =
					new CultureInfo(StringTable.Lookup(6421));
				string cultureText =
					childNodes.GetNodeValue(StringTable.Lookup(6973))
					??
					childNodes.GetNodeValue(StringTable.Lookup(6437));
				if (cultureText != null)
					{   // A culture was given
					try
						{   // Create the culture
						this.instanceScalingFormulaCulture =
							new CultureInfo(cultureText.Trim());
						}   // Create the culture
					catch (CultureNotFoundException)
						{   // Unknown culture
						throw
							new VehicleTypeDefinitionInvalidException(
								StringTable.Lookup(6356) +
								cultureText +
								StringTable.Lookup(6013));
						}   // Unknown culture
					}   // A culture was given
				}   // Determine the culture of the scaling formula
			}   // ValueInDidResponse

		#endregion Constructors

		#region Public properties

		public NamedNode AssociatedNode
			{   // AssociatedNode
			get
				{   // get
				return this.instanceValueInResponseNode;
				}   // get
			}   // AssociatedNode

		public string Name
			{   // Name
			get
				{   // get
				return this.instanceName;
				}   // get
			}   // Name

		public int StartByteOffset
			{   // StartByteOffset
			get
				{   // get
				return this.instanceStartByteOffset;
				}   // get
			}   // StartByteOffset

		public int? SizeInBytes
			{   // SizeInBytes
			get
				{   // get
				return this.instanceSizeInBytes;
				}   // get
			}   // SizeInBytes

		public string UserSpecifiedAdvancedFormula
			{   // UserSpecifiedAdvancedFormula
			get
				{   // get
				return this.instanceUserSpecifiedAdvancedFormula;
				}   // get
			}   // UserSpecifiedAdvancedFormula

		public string AutomaticallyGeneratedAdvancedFormula
			{   // AutomaticallyGeneratedAdvancedFormula
			get
				{   // get
				return this.instanceAutomaticallyGeneratedAdvancedFormula;
				}   // get
			}   // AutomaticallyGeneratedAdvancedFormula

		public string Units
			{   // Units
			get
				{   // get
				return this.instanceUnits;
				}   // get
			}   // Units

		public CultureInfo UserSpecifiedAdvancedFormulaCulture
			{   // UserSpecifiedAdvancedFormulaCulture
			get
				{   // get
				return this.instanceUserSpecifiedAdvancedFormulaCulture;
				}   // get
			}   // UserSpecifiedAdvancedFormulaCulture

		public CultureInfo ScalingFormulaCulture
			{   // ScalingFormulaCulture
			get
				{   // get
				return this.instanceScalingFormulaCulture;
				}   // get
			}   // ScalingFormulaCulture

		public CultureInfo AutomaticallyGeneratedAdvancedFormulaCulture
			{   // AutomaticallyGeneratedAdvancedFormulaCulture
			get
				{   // get
				return this.instanceAutomaticallyGeneratedAdvancedFormulaCulture;
				}   // get
			}   // AutomaticallyGeneratedAdvancedFormulaCulture

		public CultureInfo AdvancedFormulaCulture
			{   // AdvancedFormulaCulture
			get
				{   // get
				CultureInfo retval = this.UserSpecifiedAdvancedFormulaCulture;
				if (retval == null)
					{   // No user-specified chosen culture, so try the ValueInDidResponse auto-generated
					retval = this.AutomaticallyGeneratedAdvancedFormulaCulture;
					}   // No user-specified chosen culture, so try the ValueInDidResponse auto-generated
				return retval;
				}   // get
			}   // AdvancedFormulaCulture

		public string AdvancedFormula
			{   // AdvancedFormula
			get
				{   // get
				string retval = this.UserSpecifiedAdvancedFormula;
				if (retval == null)
					{   // No user-specified formula, so try the ValueInDidResponse auto-generated
					retval = this.AutomaticallyGeneratedAdvancedFormula;
					}   // No user-specified formula, so try the ValueInDidResponse auto-generated
				return retval;
				}   // get
			}   // AdvancedFormula

		public string Type
			{   // Type
			get
				{   // get
				return this.instanceType;
				}   // get
			set
				{   // set
				this.instanceType = value;
				}   // set
			}   // Type

		public ByteOrder? ByteOrder
			{   // ByteOrder
			get
				{   // get
				return this.instanceByteOrder;
				}   // get
			}   // ByteOrder

		public int? BitPosition
			{   // BitPosition
			get
				{   // get
				return this.instanceBitPosition;
				}   // get
			}   // BitPosition

		public int? NumberOfBits
			{   // NumberOfBits
			get
				{   // get
				return this.instanceNumberOfBits;
				}   // get
			}   // NumberOfBits

		public bool? IsSignedValue
			{   // IsSignedValue
			get
				{   // get
				return this.instanceIsSignedValue;
				}   // get
			}   // IsSignedValue

		public string ScalingFormula
			{   // ScalingFormula
			get
				{   // get
				return this.instanceScalingFormula;
				}   // get
			}   // ScalingFormula

		#endregion Public properties

		/// <summary>
		/// Functions and duplicate names are left out. Each remaining name becomes a variable in
		/// the context.
		/// </summary>
		public static string[] DetectVariablesUsedInFormula(string formula)
			{   // DetectVariablesUsedInFormula
			return OBD.Commands.ObdiiCustom.ExtractAllVariableNamesFromFormula(
				formula, excludeFunctions: true, ignoreDuplicates: true).Select(c => c.ToString()
					).ToArray();
			}   // DetectVariablesUsedInFormula

		public static void SetAllVariablesToZeroInExpressionContext(
			ExpressionContext expressionContext,
			string[] variableNames)
			{   // SetAllVariablesToZeroInExpressionContext
			foreach (string variableName in variableNames)
				{   // Handle each name of a variable
				// Every variable must exist before CompileDynamic, and its zero value fixes its
				// type as double. Real values replace the zeros before each evaluation.
				expressionContext.Variables[variableName] = 0d;
				}   // Handle each name of a variable
			}   // SetAllVariablesToZeroInExpressionContext

		public static ExpressionContext CreateFleeExpressionContextWithOurPreferredSettings(
			CultureInfo formulaCulture)
			{   // CreateFleeExpressionContextWithOurPreferredSettings
			// Checked arithmetic makes integer overflow throw OverflowException, which the
			// evaluation code reports as an overflow error. The culture also governs decimal and
			// list separators in the formula text.
			ExpressionContext expressionContext = new ExpressionContext()
				{   // Set properties for the init
				Options = {
					ParseCulture = formulaCulture,
					CaseSensitive = false,
					Checked = true,
					IntegersAsDoubles = true,
					RealLiteralDataType = RealLiteralDataType.Double,
					StringComparison = StringComparison.OrdinalIgnoreCase
					},
				};   // Set properties for the init
			// Imported types let their static methods be called without a type prefix, as the
			// generated BitsTo... calls are.
			expressionContext.Imports.AddType(
				typeof(AdditionalFunctionsAvailableInDidResponseAdvancedFormulas));
			expressionContext.Imports.AddType(
				typeof(System.Math));
			expressionContext.ParserOptions.RequireDigitsBeforeDecimalPoint = false;
			// Parser option changes take effect only after the parser is rebuilt, so this must
			// follow the option setting above.
			expressionContext.ParserOptions.RecreateParser();
			return expressionContext;
			}   // CreateFleeExpressionContextWithOurPreferredSettings

		public void CompileAdvancedFormula()
			{   // CompileAdvancedFormula
			if (this.instanceHasExpressionBeenCompiled)
				{   // nothing to do
				return;
				}   // nothing to do
			// The flag is set before the attempt, so a failed compile is logged once and not
			// retried. The failure is instead reported on each evaluation.
			this.instanceHasExpressionBeenCompiled = true;
			this.instanceAdvancedFormulaFailedToCompile = false;
			// With no formula nothing is compiled. EvaluateDidResponse then takes the decode path,
			// so the null expression is never evaluated.
			if (this.AdvancedFormula != null)
				{   // compile, if possible
				try
					{   // Try compiling with ExpressionContext
					this.instanceVariablesInAdvancedFormula =
						DetectVariablesUsedInFormula(
							this.AdvancedFormula);
					this.instanceExpressionContext =
						CreateFleeExpressionContextWithOurPreferredSettings(
							this.AdvancedFormulaCulture);
					SetAllVariablesToZeroInExpressionContext(
						this.instanceExpressionContext,
						this.instanceVariablesInAdvancedFormula);
					this.instanceAdvancedFormulaDynamicExpression =
						this.instanceExpressionContext.CompileDynamic(
							this.AdvancedFormula);
					}   // Try compiling with ExpressionContext
				catch (Exception)
					{   // Set everything null
					Tracer.WriteWarning(
						"Failed to compile the formula for " + 
						this.Name +
						": " +
						this.AdvancedFormula,
						throwException: false);
					this.instanceAdvancedFormulaFailedToCompile = true;
					this.instanceExpressionContext = null;
					this.instanceVariablesInAdvancedFormula = null;
					this.instanceAdvancedFormulaDynamicExpression = null;
					}   // Set everything null
				}   // compile, if possible
			}   // CompileAdvancedFormula

		public void CompileScalingFormula()
			{   // CompileScalingFormula
			if (this.instanceHasScalingFormulaBeenCompiled)
				{   // nothing to do
				return;
				}   // nothing to do
			// Compiled at most once, as with the advanced formula. A null ScalingFormula leaves
			// the expression null, and scaling is then skipped.
			this.instanceHasScalingFormulaBeenCompiled = true;
			this.instanceScalingFormulaFailedToCompile = false;
			if (this.ScalingFormula != null)
				{   // compile, if possible
				try
					{   // Try compiling
					this.instanceVariablesInScalingFormula =
						DetectVariablesUsedInFormula(
							this.ScalingFormula);
					this.instanceScalingFormulaExpressionContext =
						CreateFleeExpressionContextWithOurPreferredSettings(
							this.ScalingFormulaCulture);
					SetAllVariablesToZeroInExpressionContext(
						this.instanceScalingFormulaExpressionContext,
						this.instanceVariablesInScalingFormula);
					this.instanceScalingFormulaDynamicExpression =
						this.instanceScalingFormulaExpressionContext.CompileDynamic(
							this.ScalingFormula);
					}   // Try compiling
				catch
					{   // Set everything null
					Tracer.WriteWarning(
						"Failed to compile the formula for " + 
						this.Name +
						": " +
						this.ScalingFormula,
						throwException: false);
					this.instanceScalingFormulaFailedToCompile = true;
					this.instanceScalingFormulaExpressionContext = null;
					this.instanceVariablesInScalingFormula = null;
					this.instanceScalingFormulaDynamicExpression = null;
					}   // Set everything null
				}   // compile, if possible
			}   // CompileScalingFormula

		public EvaluatedDidResponse EvaluateDidResponse(
			byte[] responseData)
			{   // EvaluateDidResponse
			// Compiling first fixes the failure flags before any result is chosen. This includes a
			// null response, where the compile still happens once.
			this.CompileAdvancedFormula();
			this.CompileScalingFormula();
			if (responseData == null)
				return new EvaluatedDidResponse(
					value: null,
					DidEvaluationError.ResponseDataWasNull,
					valueInResponse: this);
			if (this.AdvancedFormula != null)
				{   // Using a advanced expression
				return EvaluateAdvancedFormulaToGetValue(responseData);
				}   // Using a advanced expression
			return DecodeNumberOrStringWithoutAdvancedFormula(
				responseData);
			}   // EvaluateDidResponse

		/// <summary>
		/// Matching ignores case and whitespace. Unrecognised text gives null, the same as no
		/// value, and formula generation then treats it as most significant byte first.
		/// </summary>
		private static ByteOrder? ParseByteOrder(
			string valueText)
			{   // ParseByteOrder
			ByteOrder? retval = null;
			if (valueText != null)
				{   // Value is OK to parse
				switch (StringTools.RemoveWhitespace(valueText).ToUpperInvariant())
					{   // valueText
					case "BIGENDIAN":
					case "BE":
						retval = QuavoRix.ByteOrder.MSBFirst;
						break;
					case "LITTLEENDIAN":
					case "LE":
						retval = QuavoRix.ByteOrder.LSBFirst;
						break;
					} // valueText
				}   // Value is OK to parse
			return retval;
			}   // ParseByteOrder

		private EvaluatedDidResponse EvaluateAdvancedFormulaToGetValue(
			byte[] responseData)
			{   // EvaluateAdvancedFormulaToGetValue
			if (this.instanceAdvancedFormulaFailedToCompile)
				return
					new EvaluatedDidResponse(
						null,
						DidEvaluationError.ExpressionNotUnderstood,
						valueInResponse: this);
			// The variables are null only when the formula failed to compile, which has already
			// returned above.
			if (this.instanceVariablesInAdvancedFormula != null)
				{   // Set variable values as appropriate
				foreach (string variableName in this.instanceVariablesInAdvancedFormula)
					{   // Set a value for each variable
					// In Flee, ExpressionContext variables are *CASE SENSITIVE*,
					// but in our chart files, we have been inconsistent with case
					// For example, the A Variable might be called "A", "a", "B", or "b"
					// We will have to use our own handler code for now until Flee
					// allows for CASE INSENSITIVE variable names
					int byteOffsetToUse =
						variableName[0].ZeroBasedLetterIndex();
					int? numberOfBytesAvailable =
						this.SizeInBytes;
					// When SizeInBytes is null the lifted comparison is false, so only the length
					// of responseData limits the offset.
					if (byteOffsetToUse >= numberOfBytesAvailable)
						return
							new EvaluatedDidResponse(
								null,
								DidEvaluationError.SizeOfReceivedResponseDataInsufficient,
								valueInResponse: this);
					byteOffsetToUse +=
						this.StartByteOffset;
					if (responseData.IndexValid(byteOffsetToUse))
						{   // ok to set variable value
						// The cast keeps the value a double. Every variable was declared as a
						// double before compiling, so other types would not match.
						this.instanceExpressionContext.Variables[variableName] =
							(double) responseData[byteOffsetToUse];
						}   // ok to set variable value
					else
						return
							new EvaluatedDidResponse(
								null,
								DidEvaluationError.SizeOfReceivedResponseDataInsufficient,
								valueInResponse: this);
					}   // Set a value for each variable
				}   // Set variable values as appropriate
			EvaluatedDidResponse retval;
			try
				{   // Evaluate
				object valueRetrieved =
					this.instanceAdvancedFormulaDynamicExpression.Evaluate();
				// The conversion to double in the scaling step runs outside its own try.
				// Exceptions from it land in the catches below.
				valueRetrieved =
					ApplyScalingFormulaIfNeeded(
						valueRetrieved,
						out EvaluatedDidResponse errorResult);
				// A scaling error replaces the whole result, even though the advanced formula
				// itself succeeded.
				retval =
					errorResult
					??
					new EvaluatedDidResponse(
						valueRetrieved,
						DidEvaluationError.Successful,
						valueInResponse: this);
				}   // Evaluate
			catch (OverflowException)
				{   // Gave say a 4-bytes unsigned number in a context where you can only handle a signed 4-bytes number
				retval =
					new EvaluatedDidResponse(
						null,
						DidEvaluationError.OverflowOccurred,
						valueInResponse: this);
				}   // Gave say a 4-bytes unsigned number in a context where you can only handle a signed 4-bytes number
			catch (Exception)
				{   // Any other failure while evaluating
				retval =
					new EvaluatedDidResponse(
						null,
						DidEvaluationError.ExpressionEvaluationFailed,
						valueInResponse: this);
				}   // Any other failure while evaluating
			return retval;
			}   // EvaluateAdvancedFormulaToGetValue

		private object ApplyScalingFormulaIfNeeded(
			object value,
			out EvaluatedDidResponse errorResult)
			{   // ApplyScalingFormulaIfNeeded
			object retval = value;
			errorResult = null;
			// A scaling formula that did not compile makes every advanced-formula result an error.
			if (this.instanceScalingFormulaFailedToCompile)
				{   // Scaling formula won't compile or something else
				errorResult =
					new EvaluatedDidResponse(
						null,
						DidEvaluationError.ScalingExpressionNotUnderstood,
						valueInResponse: this);
				} // Scaling formula won't compile or something else
			else if (this.instanceScalingFormulaDynamicExpression != null &&
				errorResult == null)
				{   // Scaling formula can compile, so do it
				double dblValue =
					AdditionalFunctionsAvailableInDidResponseAdvancedFormulas.Double(
						value);
				try
					{   // Evaluate
					// Every variable in the scaling formula gets the same input value, whatever
					// its name.
					foreach (string variableName in this.instanceVariablesInScalingFormula)
						{   // Set a value for the variable
						// In Flee, ExpressionContext variables are *CASE SENSITIVE*,
						// but in our chart files, we have been inconsistent with case
						// For example, the A Variable might be called "A", "a", "B", or "b"
						// We will have to use our own handler code for now until Flee
						// allows for CASE INSENSITIVE variable names
						this.instanceScalingFormulaExpressionContext.Variables[variableName] =
							dblValue;
						}   // Set a value for each variable
					retval =
						this.instanceScalingFormulaDynamicExpression.Evaluate();
					retval =
						AdditionalFunctionsAvailableInDidResponseAdvancedFormulas.Double(
							retval);
					}   // Evaluate
				catch (OverflowException)
					{   // Gave say a 4-bytes unsigned number in a context where you can only handle a signed 4-bytes number
					errorResult =
						new EvaluatedDidResponse(
							null,
							DidEvaluationError.OverflowOccurredDuringScaling,
							valueInResponse: this);
					}   // Gave say a 4-bytes unsigned number in a context where you can only handle a signed 4-bytes number
				catch (Exception)
					{   // Any other failure while scaling
					errorResult =
						new EvaluatedDidResponse(
							null,
							DidEvaluationError.ScalingExpressionEvaluationFailed,
							valueInResponse: this);
					}   // Any other failure while scaling
				}   // Scaling formula can compile, so do it
			return retval;
			}   // ApplyScalingFormulaIfNeeded

		private EvaluatedDidResponse DecodeNumberOrStringWithoutAdvancedFormula(
			byte[] responseData)
			{   // DecodeNumberOrStringWithoutAdvancedFormula
			int endOffsetToUse;
			// This path handles bytes as characters and applies no scaling formula.
			if (this.SizeInBytes != null)
				{   // Set end for the function
				endOffsetToUse =
					this.StartByteOffset +
					this.SizeInBytes.Value - 1; // A size of 1 means only start element value
				}   // Set end for the function
			else
				{   // It's probably a string encoded as ASCII
				endOffsetToUse = responseData.Length - 1;
				}   // It's probably a string encoded as ASCII
			// Example: StartByteOffset 2 with SizeInBytes 4 needs bytes 2..5, so a response of
			// length 5 is too short.
			if (endOffsetToUse >= responseData.Length)
				return new EvaluatedDidResponse(
					null,
					DidEvaluationError.SizeOfReceivedResponseDataInsufficient,
					valueInResponse: this);
			StringBuilder retval = new StringBuilder(
				endOffsetToUse - this.StartByteOffset + 1); // Plus 1 for conversion from count to length
			for (int byteOffset = this.StartByteOffset;
				byteOffset <= endOffsetToUse; byteOffset++)
				{   // Handle each byte as a character, appending to our string along the way as appropriate
				// Each byte becomes the char with the same code. Bytes failing IsAscii are
				// dropped, so the string can be shorter than SizeInBytes.
				char testChar = (char) responseData[byteOffset];
				if (testChar.IsAscii())
					{
					retval.Append(testChar);
					}
				}   // Handle each byte as a character, appending to our string along the way as appropriate
			return new EvaluatedDidResponse(
				retval.ToString(),
				DidEvaluationError.Successful,
				valueInResponse: this);
			}   // DecodeNumberOrStringWithoutAdvancedFormula

		private string GetAutomaticallyGeneratedAdvancedFormula()
			{   // GetAutomaticallyGeneratedAdvancedFormula
			string retval = null;
			int? localSizeInBytes = this.SizeInBytes;
			// Without both size and signedness no formula is built, and evaluation falls back to
			// reading text.
			if (localSizeInBytes != null &&
				this.IsSignedValue != null)
				{   // Handle bit definitions and set variable strings for them, if appropriate
				const int minByteLengthOfValue = 1;
				const int maxByteLengthOfValue = 56;   // 48 would be MaxByteWidthParameter really, including leading zero bytes, but include some for correcting past the end of the value for working with the bit sequence
				const int maxNumberOfBits = 56;
				// A size outside 1..56 also yields no formula rather than an error.
				if (localSizeInBytes.Value >= minByteLengthOfValue &&
					localSizeInBytes.Value <= maxByteLengthOfValue)
					{   // Set the advanced formula to decode the variables sent back to us
					int bitWidthOfParameter = localSizeInBytes.Value * 8;
					NumericRange<int> validBitPositionRange =
						new NumericRange<int>(0, bitWidthOfParameter - 1); // Zero-based
					NumericRange<int> validNumberOfBitsRange =
						new NumericRange<int>(1, maxNumberOfBits);
					ByteOrder byteOrder =
						this.ByteOrder ?? QuavoRix.ByteOrder.MSBFirst;
					// This check runs before the null default of 0 is applied, so only an explicit
					// position can fail it.
					if (this.BitPosition != null &&
						!validBitPositionRange.Contains(
							this.BitPosition.Value))
						{   // Put out this error, or will get exception below
						throw
							new VehicleTypeDefinitionInvalidException(
								"Bad BitPosition: Must be from " +
								validBitPositionRange.Start + " to " +
								validBitPositionRange.End + " inclusive");
						}   // Put out this error, or will get exception below
					int bitPositionForFormula =
						this.BitPosition ?? 0;
					// Example with no bit fields and 2 bytes: 16 − 0 = 16 bits. With 8 bytes: 64
					// is clamped to 56. With only BitPosition = 3 given, a single bit is taken.
					int numberOfBits =
						this.NumberOfBits
						??
						(this.BitPosition != null
							?
								1
							:
								NumberExtensions.ClampToMaximum(
									bitWidthOfParameter - bitPositionForFormula,
									maxNumberOfBits));
								// A single bit when only its position is given;
								// otherwise the whole value, up to the maximum number of bits
					if (!validNumberOfBitsRange.Contains(numberOfBits))
						{   // Put out this error, or will get exception below
						throw
							new VehicleTypeDefinitionInvalidException(
								"Bad NumberOfBits: Must be from " +
								validNumberOfBitsRange.Start + " to " +
								validNumberOfBitsRange.End + " inclusive");
						}   // Put out this error, or will get exception below
					// Example: 2 bytes allow positions 0..15. BitPosition 10 with NumberOfBits 8
					// ends at 17, which is rejected.
					int bitPositionEnd =
						bitPositionForFormula + numberOfBits - 1;
					if (!validBitPositionRange.Contains(bitPositionEnd))
						throw
							new VehicleTypeDefinitionInvalidException(
								"Bad number of bits specified; last bit number is outside of determined byte width of value");
					CultureInfo formatCulture =
						this.AutomaticallyGeneratedAdvancedFormulaCulture;
					// The generated text is later parsed with this same culture, so its list
					// separator must be used between arguments. A hard-coded comma would not parse
					// under a culture whose separator differs.
					char cListSep = formatCulture.TextInfo.ListSeparator.ToChar();
					string infixFunctionName =
						this.IsSignedValue.Value
						?
							"BitsToSignedInteger"
						:
							"BitsToUnsignedInteger";
					StringBuilder sbParameter =
						new StringBuilder(
							).Append(infixFunctionName
							).Append('('
							).Append(bitPositionForFormula.ToString(formatCulture)
							).Append(cListSep
							).Append(numberOfBits.ToString(formatCulture));
					if (byteOrder == QuavoRix.ByteOrder.LSBFirst)
						{   // forward direction: the bit functions take the least significant byte first
						for (int i = 0; i < localSizeInBytes.Value; i++)
							{   // Append a letter as a variable name in the octet
							sbParameter.Append(cListSep);
							sbParameter.Append(CharTools.UppercaseLetterFromZeroBasedIndex(
								i));
							}   // Append a letter as a variable name
						}   // forward direction
					else
						{   // MSB first, ergo go backwards
						// Example for 3 bytes, most significant byte first:
						// BitsToUnsignedInteger(0,24,C,B,A) when the separator is a comma. Least
						// significant first gives A,B,C instead.
						for (int i = localSizeInBytes.Value - 1; i >= 0; i--)
							{   // Append a letter as a variable name in the octet
							sbParameter.Append(cListSep);
							sbParameter.Append(CharTools.UppercaseLetterFromZeroBasedIndex(
								i));
							}   // Append a letter as a variable name
						}   // MSB first, ergo go backwards
					sbParameter.Append(')');   // Close the argument list of the function
					retval =
						sbParameter.ToString();
					}   // Set the advanced formula to decode the variables sent back to us
				}   // Handle bit definitions and set advanced formula for them, if appropriate
			return retval;
			}   // GetAutomaticallyGeneratedAdvancedFormula

		}   // Class ValueInDidResponse
	}   // Namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
