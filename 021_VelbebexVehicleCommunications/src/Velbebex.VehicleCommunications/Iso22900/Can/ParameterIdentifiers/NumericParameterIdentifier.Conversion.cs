using System.Collections.Generic;
using Flee.PublicTypes;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;

public partial record NumericParameterIdentifier
{
    /// <summary>
    /// Response byte i binds to the i-th name, so at most eight bytes reach a formula.
    /// </summary>
    private static readonly string[] ByteVariableNames = ["a", "b", "c", "d", "e", "f", "g", "h"];

    /// <summary>
    /// Compiled formulas keyed by formula text, shared by all instances and guarded by the lock
    /// below.
    /// </summary>
    private static readonly Dictionary<string, IGenericExpression<double>> ScalingExpressions = new();

    /// <summary>
    /// Converts the response bytes with the scaling formula, whose variables a, b, c, ... are the bytes in order;
    /// without a formula the bytes are read as one big-endian number.
    /// </summary>
    private double ConvertResponse(ReadOnlySpan<byte> data)
    {
        if (string.IsNullOrEmpty(ScalingFormula))
        {
            double value = 0;
            foreach (var b in data)
            {
                // Big-endian: bytes 01 02 give 1*256 + 2 = 258; empty data gives 0.
                value = (value * 256) + b;
            }

            return value;
        }

        // A cached expression's variables are shared, so assigning them and evaluating must happen
        // under one lock.
        lock (ByteVariableNames)
        {
            if (!ScalingExpressions.TryGetValue(ScalingFormula, out var scalingExpression))
            {
                var context = new ExpressionContext();
                // Integer literals become doubles: "a / 4" with a = 10 gives 2.5, not 2.
                context.Options.IntegersAsDoubles = true;
                foreach (var name in ByteVariableNames)
                {
                    context.Variables[name] = 0d;
                }

                scalingExpression = context.CompileGeneric<double>(ScalingFormula);
                ScalingExpressions[ScalingFormula] = scalingExpression;
            }

            var variables = scalingExpression.Context.Variables;
            for (var i = 0; i < ByteVariableNames.Length; i++)
            {
                // Missing bytes read as 0: a two-byte response leaves c to h at zero.
                variables[ByteVariableNames[i]] = i < data.Length ? data[i] : 0d;
            }

            return scalingExpression.Evaluate();
        }
    }
}
