using QuavoRix;
using Velbebex.Automotive.Properties;
using Velbebex.Common;
using Flee.PublicTypes;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
namespace Velbebex.Automotive.OBD.Commands
{
	/// <summary>
	/// Generic OBD-ii PID that has a formula defined in the mathematical formula found in the PID. This does not
	/// check to see if the OBD-ii device supports the command, it instead assumes it is valid so that the response
	/// data can be automatically passed to the forumla for the command.
	/// </summary>
	/// <seealso cref="ObdiiBase{T}" />
	/// <seealso cref="System.Xml.XmlNode"/>
	/// <seealso cref="ObdiiPidXmlNodeErrorDetails"/>
	/// <seealso cref="CreateFromXml"/>
	public class ObdiiCustom : ObdiiBase<double>
	{
		/// <summary>
		/// Split separator for ExtractAllVariableNamesFromFormula, which turns every non-letter
		/// into a space before splitting.
		/// </summary>
		static ObdiiCustom()
			=> s_separators = [' '];
		private static readonly char[] s_separators;
		public ObdiiCustom(byte pid,
						   string formula, string name, string units)
		{
			VisibleInTimeDomainGraph = true;
			Result = IntTable.bal(10);
			_pid = pid;
			// Imports and variables must be registered before CompileGeneric below, or the
			// formula's functions and letters A to Z cannot be resolved while compiling.
			Context.Imports.AddType(typeof(CustomObdiiFunctions));
			for (int i = 0 ;
				 i < 26 ; i++)
			{
				// Every letter A to Z is seeded as an int so any single-letter variable compiles;
				// InterpretRawResponseData later overwrites these with response bytes.
				Context.Variables[CharTools.UppercaseLetterFromZeroBasedIndex(i)
									.ToString()] = 1 ;
			}
			GenericExpression = Context.CompileGeneric<double>(formula);
			_formula = formula;
			_name = name;
			// Computed once from the formula; e.g. "A*256+B" uses up to B (2), so at least 4
			// response bytes are needed.
			_minimumExpectedBytes = GetMinimumExpectedBytesInResponse(formula);
			Unit = new UnitBase(units);
		}
		private ObdiiCustom(byte pid,
							string formula, string name, string units, bool graphVisible)
			: this(pid, formula, name, units)
		{
			// Runs after the chained constructor, so it replaces the default of true set there.
			VisibleInTimeDomainGraph = graphVisible;
		}
		/// <inheritdoc/>
		public bool VisibleInTimeDomainGraph
		{
			get => _visibleInTimeDomainGraph;
			set => _visibleInTimeDomainGraph = value;
		}
		/// <inheritdoc/>
		public ObdiiCustomResultState CustomResultState
		{
			get => _customResultState;
			set => _customResultState = value;
		}
		/// <inheritdoc/>
		public Exception CustomResultError
		{
			get => _customResultError;
			set => _customResultError = value;
		}
		/// <inheritdoc/>
		public override ObdiiMode TestMode
			=> ObdiiMode.ShowCurrentData;
		/// <inheritdoc/>
		public override string Formula => _formula;
		/// <inheritdoc/>
		public override byte Pid => _pid;
		/// <inheritdoc/>
		public override uint TimeoutInMilliseconds
			=> (uint)IntTable.bai(125);
		/// <inheritdoc/>
		public override string Name => _name;
		/// <summary>
		/// Calculates the formula given raw obdii bytes.
		/// </summary>
		/// <remarks>
		/// This method avoids using RegEx due to serious performance issues with computing
		/// what the minimum number of bytes are to call and use in a custom obdii PID formula.
		/// </remarks>
		/// <param name="formula">The formula.</param>
		/// <returns>
		/// The minimum number of bytes that this formula will access.
		/// </returns>
		public static int GetMinimumExpectedBytesInResponse(string formula)
		{
			int max = 0 ;
			IList<string> variableNames = ExtractAllVariableNamesFromFormula(formula, excludeFunctions: true,
					ignoreDuplicates: true);
			// Only the first character is taken, and uppercased, so a lowercase "c" counts the
			// same as "C". Because functions are excluded, every name here is a single letter.
			foreach (char variableName in variableNames
					.Select(static a => char.ToUpperInvariant(a[ 0 ])))
			{
				if (CharTools.IsUppercaseAToZ(variableName))
				{
					// Calculates the 1-based index of the byte (A = 1).
					int variableIndex = variableName - 'A' + 1;
					if (variableIndex > 26)
					{
						continue ;
					}
					max = Math.Max(max, variableIndex);
				}
			}
			// Add the 2 bytes that are always present from the protocol.
			return max + 2 ;
		}
		/// <summary>
		/// Extracts all variable names from formula, checking for both variable and function usage when a letter occurs. Variable names will always be A-Z, while functions may be more than one letter.
		/// </summary>
		/// <param name="formula">The formula.</param>
		/// <param name="excludeFunctions">if set to <c>true</c> [exclude functions].</param>
		/// <param name="ignoreDuplicates">if set to <c>true</c> [ignore duplicates].</param>
		/// <returns></returns>
		public static IList<string> ExtractAllVariableNamesFromFormula(
			string formula, bool excludeFunctions,
			bool ignoreDuplicates)
		{
			var variableNames = new List<string>();
			string[] names;
			// This matches after any character in the formula that is not any particular
			// allowed word character in the pattern. That way "BA" is not returned twice
			// (B and A).
			names = ExtractAllVariableNamesFromFormula(formula);
			for (int i = 0 ;
				 i < names.Length ; i++)
			{
				string name = names[ i ];
				// Don't allow function names to be included.
				if ((excludeFunctions is false) || 1 == name.Length)
				{
					variableNames.Add(name);
				}
			}
			if (ignoreDuplicates)
			{
				var distinct = new List<string>();
				// Distinct is case-sensitive, so "a" and "A" are both kept, each at its first
				// occurrence.
				distinct.AddRange(variableNames.Distinct());
				return distinct;
			}
			return variableNames;
		}
		/// <summary>
		/// Extracts all variables, named consisting of a single character only, and functions within a formula.
		/// </summary>
		/// <param name="formula">The formula.</param>
		/// <returns></returns>
		public static string[] ExtractAllVariableNamesFromFormula(
			string formula)
		{
			// This code sanity has to be perfomant, because these character
			// extractions are used a lot, so string building of the whole formula 
			// is not optimal. only doing buildup for each character when it's
			// a letter is much faster.
			var sb = new StringBuilder(formula.Length);
			// Digits and symbols also break names, so "ABS(A)*B2" yields "ABS", "A" and "B".
			// char.IsLetter also accepts non-ASCII letters.
			for (int i = 0 ;
				 i < formula.Length ; i++)
			{
				char c = formula[ i ];
				if (char.IsLetter(c))
				{
					sb.Append(c);
				}
				else
				{
					sb.Append(' ');
				}
			}
			string[] charresults = sb.ToString().Split(s_separators,
				StringSplitOptions.RemoveEmptyEntries);
			return charresults;
		}
		/// <summary>
		/// Creates from the specified XML node.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="propertiesToLoad">The properties to load.</param>
		/// <param name="nodeErrorDetails">The node error details.</param>
		/// <returns></returns>
		public static ObdiiCustom CreateFromXml(XmlNode node,
												ObdiiPropertySet propertiesToLoad,
												out ObdiiPidXmlNodeErrorDetails nodeErrorDetails)
		{
			ObdiiCustom obdiiFromXml = null;
			nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
			{
				Type = ObdiiCustomXmlErrorType.None
			};
			// Mode is omitted because it is by definition only ever needed to be
			// Mode 1 and therefore is inherited by default unless overridden.
			if (node.Name == StringTable.Lookup(18432))
			{
				XmlNode pidNumberNode = node.SelectSingleNode(
					StringTable.Lookup(18443));
				XmlNode descriptionNode = node.SelectSingleNode(
					StringTable.Lookup(19340));
				XmlNode formulaNode = node.SelectSingleNode(
					StringTable.Lookup(19425));
				XmlNode unitsNode = node.SelectSingleNode(
					StringTable.Lookup(19348));
				XmlNode isVisibleNode = null;
				bool visibilityRequested = false;
				// The visibility element is required only for these property sets; SaveAsXml
				// writes it under the same condition, so saved files load back.
				if (propertiesToLoad == ObdiiPropertySet.Default
					|| propertiesToLoad == ObdiiPropertySet.All)
				{
					visibilityRequested = true;
					isVisibleNode = node.SelectSingleNode(
						StringTable.Lookup(19372));
				}
				if (pidNumberNode != null
					&& descriptionNode != null
					&& formulaNode != null
					&& unitsNode != null
					&& (visibilityRequested is false || isVisibleNode != null))
				{
					nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
					{
						Type = ObdiiCustomXmlErrorType.None,
						Pid = pidNumberNode.InnerText,
						Description = descriptionNode.InnerText,
						Formula = formulaNode.InnerText,
						Units = unitsNode.InnerText,
						IsVisible = isVisibleNode != null ? isVisibleNode.InnerText : null
					};
					ReadOnlySpan<char> pidText = pidNumberNode.InnerText
						.Trim()
						.AsSpan();
					bool isParsed;
					int pid;
					if (pidText.StartsWith(StringTable.Lookup(19301).AsSpan(),
						StringComparison.Ordinal))
					{
						// Slice(2) skips two characters, so the prefix looked up here must be two
						// characters long. AllowHexSpecifier accepts neither a sign nor a prefix.
						isParsed = int.TryParse(pidText.Slice(2),
							NumberStyles.AllowHexSpecifier,
							NumberFormatInfo.InvariantInfo,
							out pid);
					}
					else
					{
						isParsed = int.TryParse(pidText,
							NumberStyles.Integer,
							NumberFormatInfo.InvariantInfo,
							out pid);
					}
					if (isParsed)
					{
						// The (byte) casts below rely on this range check.
						if (pid >= 0
							&& pid <= IntTable.bai(51))
						{
							try
							{
								// Cap throws on null text; the null checks above guarantee
								// InnerText is present.
								string pidDescription = Cap(
									nodeErrorDetails.Description, IntTable.bai(91));
								string pidUnits = Cap(
									nodeErrorDetails.Units, IntTable.bai(17));
								if (nodeErrorDetails.IsVisible == null)
								{
									obdiiFromXml = new ObdiiCustom(
										(byte)pid,
										nodeErrorDetails.Formula,
										pidDescription, pidUnits);
								}
								else
								{
									// Accepts only "true" or "false" in any case. A
									// FormatException from other text is not caught below and
									// leaves this method.
									bool customVisibility = Convert
										.ToBoolean(nodeErrorDetails.IsVisible);
									obdiiFromXml = new ObdiiCustom(
										(byte)pid,
										nodeErrorDetails.Formula,
										pidDescription, pidUnits,
										customVisibility);
								}
							}
							catch (ExpressionCompileException)
							{
								obdiiFromXml = null;
								// Each error branch replaces the details object, so the fields
								// read from XML are dropped; only NullNodeValue keeps the Pid
								// text.
								nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
								{
									Type = ObdiiCustomXmlErrorType.FormulaSyntaxError
								};
							}
						}
						else
						{
							nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
							{
								Type = ObdiiCustomXmlErrorType.PidToLarge
							};
						}
					}
					else
					{
						nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
						{
							Type = ObdiiCustomXmlErrorType.PidFormatError
						};
					}
				}
				else
				{
					// This will also include errors that are
					// the result of the Required="true" clause
					// in the XML schema for the file.
					nodeErrorDetails = new ObdiiPidXmlNodeErrorDetails
					{
						Type = ObdiiCustomXmlErrorType.NullNodeValue
					};
					if (pidNumberNode != null)
					{
						nodeErrorDetails.Pid = pidNumberNode.InnerText;
					}
				}
			}
			return obdiiFromXml;
		}
		/// <summary>
		/// Interprets the raw response data of the OBDII command.
		/// </summary>
		/// <param name="response">The response.</param>
		public override void InterpretRawResponseData(
			ReadOnlySpan<byte> response)
		{
			// Reset first so a failed or short response never leaves the previous Result or error
			// in place.
			Result = IntTable.bal(10);
			CustomResultError = null;
			if (string.IsNullOrEmpty(Formula)
					|| string.IsNullOrWhiteSpace(Formula))
			{
				CustomResultState = ObdiiCustomResultState.NoFormulaUsed;
			}
			else if (response.Length >= _minimumExpectedBytes)
			{
				try
				{
					char currentident = default ;
					// Byte 2 maps to A, byte 3 to B, and so on. E.g. a response [x, y, 0x1A, 0xF8]
					// gives A = 26 and B = 248. Letters past the response keep their earlier
					// values.
					if (response.Length >= 2)
					{
						// Start at byte 2, after the bytes that are
						// present from the protocol.
						for (int j = 2 ;
							 j < response.Length
								 && j < Context.Variables.Count ; j++)
						{
							// Start at A, so A should correspond
							// to the formula equation variable of A
							// when doing the calculation.
							currentident = (char)(65 + j - 2);
							Context.Variables[ currentident.ToString() ] = (int)response[ j ];
						}
					}
					double? result = GenericExpression?.Evaluate();
					// A null result (no compiled expression) and either infinity are both reported
					// as ArithmeticError through the catch below.
					if (result.HasValue is false
						|| double.IsPositiveInfinity(result.Value)
						|| double.IsNegativeInfinity(result.Value))
					{
						throw new ArithmeticException(
							Properties.Resources.GetLocalizedString71());
					}
					Result = result.Value;
				}
				catch (Exception exc)
				{
					if (exc is ArithmeticException)
					{
						CustomResultState = ObdiiCustomResultState.ArithmeticError;
					}
					else
					{
						CustomResultState = ObdiiCustomResultState.CustomError;
						// The counter is static, so this cap on logged errors covers all instances
						// together.
						if (s_loggedErrorCount < IntTable.bai(212))
						{
							var sb = new StringBuilder(102);
							sb.Append(StringTable.Lookup(20351));
							sb.Append(Pid.ToString(StringTable.Lookup(19538)));
							sb.Append(StringTable.Lookup(20343));
							sb.Append(Environment.NewLine);
							sb.Append(StringTable.Lookup(19493));
							sb.Append(Formula);
							sb.Append(Environment.NewLine);
							sb.Append(StringTable.Lookup(19661));
							sb.Append(response.Length);
							Tracer.WriteError(sb.ToString(), "", true,
								StringTable.Lookup(19499), StringTable.Lookup(20406), IntTable.bai(243));
							Tracer.WriteException(exc, true);
							System.Threading.Interlocked.Increment(ref s_loggedErrorCount);
						}
					}
					Result = IntTable.bal(10);
					CustomResultError = exc;
					// Returning here skips the Success state set after the try block.
					return;
				}
				CustomResultState = ObdiiCustomResultState.Success;
			}
			else
			{
				CustomResultState = ObdiiCustomResultState.InsufficientBytesInResponse;
			}
		}
		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			bool result = false ;
			// Visibility and result state are not compared. GetHashCode must hash exactly the
			// fields compared here.
			if (obj is ObdiiCustom pid)
			{
				if (pid.Formula == Formula
						&& pid.Name == Name
						&& pid.Pid == Pid
						&& pid.Unit.Name == Unit.Name
						&& pid.Unit.NameSingular == Unit.NameSingular
						&& pid.Unit.Quantity == Unit.Quantity
						&& pid.Unit.SaveID == Unit.SaveID
						&& pid.Unit.Symbol == Unit.Symbol)
				{
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
		/// </returns>
		public override int GetHashCode()
		{
			int hash = 539060726;
			hash = (hash * -1521134295) + EqualityComparer<string>
				.Default.GetHashCode(Formula);
			hash = (hash * -1521134295) + EqualityComparer<string>.Default
				.GetHashCode(Name);
			hash = (hash * -1521134295) + Pid.GetHashCode();
			hash = (hash * -1521134295) + EqualityComparer<string>.Default
				.GetHashCode(Unit.Name);
			hash = (hash * -1521134295) + EqualityComparer<string>.Default
				.GetHashCode(Unit.NameSingular);
			hash = (hash * -1521134295) + EqualityComparer<string>.Default
				.GetHashCode(Unit.Quantity);
			hash = (hash * -1521134295) + EqualityComparer<char>.Default
				.GetHashCode(Unit.SaveID);
			hash = (hash * -1521134295) + EqualityComparer<string>.Default
				.GetHashCode(Unit.Symbol);
			return hash;
		}
		/// <summary>
		/// Clears Result and error the same way InterpretRawResponseData does, so no stale reading
		/// stays visible.
		/// </summary>
		public void SetPidNotSupportedByDeviceState()
		{
			CustomResultState = ObdiiCustomResultState.PidNotSupportedByDevice;
			Result = IntTable.bal(10);
			CustomResultError = null;
		}
		/// <summary>
		/// Saves the current state of the ObdiiCustom instance to an XML stream.
		/// </summary>
		/// <param name="writer">The XML writer.</param>
		/// <param name="propertiesToSave">The properties to save.</param>
		public void SaveAsXml(XmlWriter writer, ObdiiPropertySet propertiesToSave)
		{
			writer.WriteStartElement(StringTable.Lookup(19979));
			writer.WriteAttributeString("Type", "Custom");
			WSC(writer, StringTable.Lookup(29141),
				StringTable.Lookup(29150) + Pid.ToString(StringTable.Lookup(29145)),
				StringTable.Lookup(29111), Name,
				StringTable.Lookup(29115), Formula,
				StringTable.Lookup(29091), Unit.Symbol);
			// Must match the condition CreateFromXml uses to require the visibility element.
			if (propertiesToSave == ObdiiPropertySet.Default
				|| propertiesToSave == ObdiiPropertySet.All)
			{
				// The bool is written through ToString as "True" or "False", which
				// Convert.ToBoolean in CreateFromXml reads back.
				WSC(writer, StringTable.Lookup(29007),
					VisibleInTimeDomainGraph);
			}
			writer.WriteEndElement();
		}
		/// <summary>
		/// Limits the number of characters in the output string.
		/// </summary>
		/// <param name="val">The string value.</param>
		/// <param name="maxLength">The maximum number of characters in the string.</param>
		/// <returns>
		/// A string value that has at most, maximum of the specified number of characters.
		/// </returns>
		private static string Cap(string val, int maxLength)
		{
			if (maxLength >= val.Length)
			{
				return val;
			}
			return val[ ..maxLength ];
		}
		/// <summary>
		/// Items alternate key and value. An odd count or a non-string key throws
		/// ArgumentException, and a null value throws when ToString is called.
		/// </summary>
		private void WSC(XmlWriter writer, params object[] items) // Writes key/value pairs as element strings to an XmlWriter.
		{
			string value = null ;
			_hasOddItemCount = (uint)(items.Length % 2) > 0u;
			if (_hasOddItemCount)
			{
				throw new ArgumentException(null,
					StringTable.Lookup(28970));
			}
			for (int i = 0 ;
				 i + 1 < items.Length ; i += 2)
			{
				if (items[ i ] is not string key)
				{
					throw new ArgumentException(null,
						StringTable.Lookup(28970));
				}
				value = items[ i + 1 ].ToString();
				writer.WriteElementString(key, value);
			}
		}
		//============================================================
		//=========================  PRIVATE  ========================
		//============================================================
		private readonly string _formula;
		private readonly string _name;
		private readonly byte _pid;
		private readonly int _minimumExpectedBytes;
		private bool _hasOddItemCount;
		private bool _visibleInTimeDomainGraph;
		private ObdiiCustomResultState _customResultState;
		private Exception _customResultError;
		private static int s_loggedErrorCount;
	}
}
