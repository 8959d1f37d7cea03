/*
 * Turns calculator key presses into an engineering number on a view-model. It reads the value and
 * its range by reflection from two named properties, keeps the typed text separate from a
 * power-of-ten exponent (the prefix), and writes text × 10^exponent back, clamped to the range.
 * Keys arrive through the Input subject; OnInput edits the text or the exponent and raises the
 * events. It then commits at once or waits for CommitValue, depending on the commit model.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Velbebex.Common.Types.Engineering;

namespace GarraRio.Wpf.Controls.Common
{
    /// <summary>When the calculator writes the value typed to the view-model.</summary>
    internal enum CalculatorCommitModel
    {
        /// <summary>At each key.</summary>
        Immediate,

        /// <summary>When the calculator closes.</summary>
        Close
    }

    /// <summary>The input of the calculator popup: the keys typed, the text shown and the unit chosen.</summary>
    internal interface IReactor : IDisposable
    {
        /// <summary>Digits, the decimal separator, "Back", "S" (sign), "Scale&lt;n&gt;" (prefix n) and prefix letters.</summary>
        ISubject<string> Input { get; }

        /// <summary>The text typed so far.</summary>
        string Value { get; }

        /// <summary>The prefixes (SI magnitudes) that the value's range allows, smallest first.</summary>
        IReadOnlyList<string> Magnitudes { get; }

        /// <summary>
        /// Carries the full text after each change.
        /// </summary>
        event Action<string> ValueChanged;

        /// <summary>
        /// Carries the prefix followed by the unit symbol, such as "k" plus the symbol.
        /// </summary>
        event Action<string> UnitChanged;

        /// <summary>Shows the view-model's value again; <paramref name="clear" /> empties the text for new typing.</summary>
        void Reset(bool clear);

        /// <summary>Writes the value typed to the view-model.</summary>
        void CommitValue();
    }

    /// <summary>
    ///     The calculator's input for the engineering-number property <c>boxIdentifier</c> of a view-model of
    ///     type <typeparamref name="T" />, whose range is its property <c>buttonIdentifier</c>.
    /// </summary>
    internal sealed class CalculatorInputReactor<T> : IReactor where T : class
    {
        private readonly T viewModel;
        private readonly System.Reflection.PropertyInfo valueProperty;
        private readonly System.Reflection.PropertyInfo rangeProperty;
        private readonly Func<int> decimalPlaces;
        private readonly CalculatorCommitModel commitModel;
        private readonly IDisposable subscription;
        private readonly List<int> exponents = new List<int>();
        private string text = string.Empty;
        private int exponent;
        private bool replaceOnInput;

        /// <summary>
        /// If boxIdentifier is null or names no property, valueProperty is null. Then the text
        /// stays empty and CommitValue never writes.
        /// </summary>
        public CalculatorInputReactor(T viewModel, string boxIdentifier, string buttonIdentifier, Func<int> decimalPlaces, CalculatorCommitModel commitModel)
        {
            this.viewModel = viewModel;
            valueProperty = typeof(T).GetProperty(boxIdentifier ?? string.Empty);
            rangeProperty = buttonIdentifier == null ? null : typeof(T).GetProperty(buttonIdentifier);
            this.decimalPlaces = decimalPlaces ?? (() => 3);
            this.commitModel = commitModel;
            Input = new Subject<string>();
            // The subscription is kept so that Dispose can stop OnInput from receiving keys.
            subscription = Input.Subscribe(OnInput);
            // BuildMagnitudes must run before Reset, because Reset snaps the exponent to the list
            // it fills.
            BuildMagnitudes();
            Reset(true);
        }

        public ISubject<string> Input { get; }

        public string Value => text;

        public IReadOnlyList<string> Magnitudes => exponents.Select(e => PrefixOf(e)).ToList();

        public event Action<string> ValueChanged;

        public event Action<string> UnitChanged;

        /// <summary>
        /// The value is read afresh on each access, so Reset shows any change made to the
        /// view-model since.
        /// </summary>
        private EngineeringNumber Current => valueProperty?.GetValue(viewModel) as EngineeringNumber;

        private IRange<EngineeringNumber> Range => rangeProperty?.GetValue(viewModel) as IRange<EngineeringNumber>;

        /// <summary>
        /// The unit comes from the value, else from the range maximum, else it is None.
        /// </summary>
        private EngineeringUnit Unit => Current?.Unit ?? Range?.Max?.Unit ?? EngineeringUnit.None;

        public void Reset(bool clear)
        {
            var current = Current;
            exponent = current == null ? 0 : EngineeringNumber.PrefixOf(current.Value, current.Unit).Exponent;
            if (exponents.Count > 0 && !exponents.Contains(exponent))
                exponent = exponents.OrderBy(e => Math.Abs(e - exponent)).First();
            // For example, 4700 with exponent 3 and three decimal places gives "4.7", because the
            // format "0.###" drops trailing zeros.
            text = current == null ? string.Empty : (current.Value / Math.Pow(10, exponent)).ToString("0." + new string('#', Math.Max(0, decimalPlaces())), CultureInfo.CurrentCulture);
            replaceOnInput = clear;
            ValueChanged?.Invoke(text);
            UnitChanged?.Invoke(PrefixOf(exponent) + Unit.Symbol);
        }

        public void CommitValue()
        {
            if (valueProperty == null || !valueProperty.CanWrite)
                return;
            // Nothing is written if the text is empty, is a lone minus sign, or fails to parse for
            // another reason.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var typed))
                return;

            // Example: text "4.7" with exponent 3 gives 4700; a range of 0 to 1000 clamps this to
            // 1000.
            var value = typed * Math.Pow(10, exponent);
            var range = Range;
            if (range?.Min != null && value < range.Min.Value)
                value = range.Min.Value;
            if (range?.Max != null && value > range.Max.Value)
                value = range.Max.Value;
            valueProperty.SetValue(viewModel, new EngineeringNumber(value, Unit));
        }

        public void Dispose()
        {
            subscription.Dispose();
        }

        private void OnInput(string key)
        {
            var separator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            var negative = NumberFormatInfo.CurrentInfo.NegativeSign;
            // Only a digit or the separator replaces the shown text. Back, S and prefix keys edit
            // it, and any key ends the replace mode.
            if (replaceOnInput && (key.Length == 1 && char.IsDigit(key[0]) || key == separator))
                text = string.Empty;
            replaceOnInput = false;

            if (key.Length == 1 && char.IsDigit(key[0]))
                text += key;
            else if (key == separator)
            {
                // A second separator is ignored. A leading one becomes "0" plus the separator, or
                // minus "0" plus the separator after a lone minus sign.
                if (!text.Contains(separator))
                    text += text.Length == 0 || text == negative ? "0" + separator : separator;
            }
            else if (key == "Back")
                text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
            else if (key == "S")
                text = text.StartsWith(negative, StringComparison.Ordinal) ? text.Substring(negative.Length) : negative + text;
            else if (key.StartsWith("Scale", StringComparison.Ordinal) && int.TryParse(key.Substring(5), out var index))
                SetExponent(index >= 0 && index < exponents.Count ? exponents[index] : exponent);
            else if (key.Length == 1 && PrefixExponent(key) is int prefixExponent)
                SetExponent(prefixExponent);
            else
                return;

            ValueChanged?.Invoke(text);
            // The commit runs on every handled key, even when the text is only partly typed; text
            // that does not parse leaves the view-model unchanged.
            if (commitModel == CalculatorCommitModel.Immediate)
                CommitValue();
        }

        private void SetExponent(int newExponent)
        {
            // An exponent outside the allowed list is ignored, and no UnitChanged is raised.
            if (exponents.Count > 0 && !exponents.Contains(newExponent))
                return;
            exponent = newExponent;
            UnitChanged?.Invoke(PrefixOf(exponent) + Unit.Symbol);
        }

        private void BuildMagnitudes()
        {
            var range = Range;
            var unit = Unit;
            if (!unit.HasPrefix)
            {
                // A unit without prefixes allows only exponent 0.
                exponents.Add(0);
                return;
            }

            // A missing or zero bound falls back to -3 or 3. The loop below then steps by 3 from
            // the lower exponent to the higher, for example giving -3, 0, 3.
            var low = range?.Min == null || range.Min.Value == 0 ? -3 : EngineeringNumber.PrefixOf(range.Min.Value, unit).Exponent;
            var high = range?.Max == null || range.Max.Value == 0 ? 3 : EngineeringNumber.PrefixOf(range.Max.Value, unit).Exponent;
            for (var e = Math.Min(low, high); e <= Math.Max(low, high); e += 3)
                exponents.Add(e);
        }

        private static string PrefixOf(int exponent) => exponent == 0 ? string.Empty : EngineeringNumber.PrefixOf(Math.Pow(10, exponent), EngineeringUnit.None).Prefix;

        /// <summary>
        /// Upper and lower case differ for M and m. K is accepted as k, and "u" is accepted for
        /// micro.
        /// </summary>
        private static int? PrefixExponent(string letter)
        {
            return letter switch
            {
                "T" => 12,
                "G" => 9,
                "M" => 6,
                "k" or "K" => 3,
                "m" => -3,
                "u" or "µ" => -6,
                "n" => -9,
                "p" => -12,
                _ => null
            };
        }
    }
}

namespace GarraRio.Wpf.Controls.Common
{
    /// <summary>The resource keys of the calculator's texts.</summary>
    internal static class L
    {
        public const string Precision = "Calculator.Precision";
    }
}
