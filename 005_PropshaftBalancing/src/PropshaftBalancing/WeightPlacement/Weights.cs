/*
 * Enumerates multisets of the available weights, from one up to a given number of pieces, keeps
 * one set per distinct total and sorts them by total so that a requested value can be matched by
 * binary search. The constructor does all the enumeration once, and GetCloseValue then only
 * searches the sorted array. Enumeration goes through GetCombinations, which recurses over
 * shrinking suffixes of the weight list, and CreateCombination, which drops sets made only of
 * weights near 1.0.
 */
namespace PropshaftBalancing.WeightPlacement {
    public class Weights {
        private readonly Weights.WeightCombination[] _combinations;
        private readonly System.Collections.Generic.IList<double> _availableWeights;
        public Weights(double[] availableWeights, int numPermutations) {
            _combinations = BuildCombinations(availableWeights, numPermutations);
            _availableWeights = availableWeights;
        }
        public System.Collections.Generic.IList<double> AvailableWeights {
            get {
                return _availableWeights;
            }
        }
        /// <summary>
        /// Returns the pieces whose total equals value exactly, or else those with the largest
        /// total below it. A value above every total gets the largest set, and one below every
        /// total gets an empty array. For example, with totals 2, 4 and 5 and a value of 4.5,
        /// BinarySearch gives ~2, index becomes 2, and the set totalling 4 is returned.
        /// </summary>
        public double[] GetCloseValue(double value) {
            Weights.WeightCombination target = new Weights.WeightCombination(value);
            int index = System.Array.BinarySearch<Weights.WeightCombination>(_combinations, target);
            if (index >= 0)
                return _combinations[index].GetWeights();
            index = ~index;
            if (index >= _combinations.Length)
                return _combinations[_combinations.Length - 1].GetWeights();
            // An insertion point of 0 means every total exceeds value, and a combination built
            // from no weights and no value has an empty weight array.
            return (index == 0 ? new Weights.WeightCombination(null, default(double?)) : _combinations[index - 1]).GetWeights();
        }
        /// <summary>
        /// Sizes run from 1 to count in ascending order, so when two sets have totals within 0.01
        /// of each other, the one with fewer pieces is found first and kept. ContainsTotal scans
        /// the whole list for each candidate, so building grows quadratically with the number of
        /// sets.
        /// </summary>
        private static Weights.WeightCombination[] BuildCombinations(double[] weights, int count) {
            System.Collections.Generic.List<Weights.WeightCombination> list = new System.Collections.Generic.List<Weights.WeightCombination>();
            for (int i = 0; i < count; i++) {
                foreach (Weights.WeightCombination combination in GetCombinations(weights, i + 1)) {
                    if (combination != null && !ContainsTotal(list, combination.GetTotal()))
                        list.Add(combination);
                }
            }
            // Sorting uses CompareTo, which orders by total, and the binary search in
            // GetCloseValue depends on that order.
            list.Sort();
            return list.ToArray();
        }
        private static bool ContainsTotal(System.Collections.Generic.IEnumerable<Weights.WeightCombination> combinations, double total) {
            foreach (Weights.WeightCombination combination in combinations) {
                // Totals within 0.01 count as equal here, while the binary search compares totals
                // exactly.
                if (System.Math.Abs(combination.GetTotal() - total) < 0.01)
                    return true;
            }
            return false;
        }
        private static System.Collections.Generic.IEnumerable<double> SkipFirst(System.Collections.Generic.IEnumerable<double> weights, int skip) {
            int count = 0;
            foreach (double weight in weights) {
                count++;
                if (count <= skip)
                    continue;
                yield return weight;
            }
        }
        /// <summary>
        /// Returns all the values when some value in others is more than 0.01 from 1.0. Otherwise
        /// it returns weight alone, dropping others, if weight is not near 1.0, and null if it is.
        /// </summary>
        private static Weights.WeightCombination CreateCombination(double weight, System.Collections.Generic.IEnumerable<double> others = null) {
            if (others != null) {
                foreach (double other in others) {
                    if (System.Math.Abs(other - 1.0) > 0.01)
                        return new Weights.WeightCombination(others, weight);
                }
            }
            if (System.Math.Abs(weight - 1.0) > 0.01)
                return new Weights.WeightCombination(weight);
            return null;
        }
        /// <summary>
        /// Yields multisets of exactly count pieces with repetition allowed, because each weight is
        /// paired with combinations drawn from itself and the weights after it. For example, {2, 5}
        /// with count 2 gives {2,2}, {2,5} and {5,5}. Nulls from CreateCombination can be yielded
        /// and are filtered by the caller.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Weights.WeightCombination> GetCombinations(System.Collections.Generic.IEnumerable<double> weights, int count) {
            int index = 0;
            if (weights == null)
                yield break;
            foreach (double weight in weights) {
                if (count == 0)
                    yield break;
                if (count == 1)
                    yield return CreateCombination(weight, null);
                // SkipFirst(weights, index) drops the weights before the current one but keeps the
                // current one, so a weight can repeat and the same multiset is not produced in
                // another order. When count is 1, the inner call has count 0 and yields nothing.
                foreach (Weights.WeightCombination rest in GetCombinations(SkipFirst(weights, index), count - 1)) {
                    if (rest != null)
                        yield return CreateCombination(weight, rest.GetWeights());
                }
                index++;
            }
        }
        /// <summary>
        /// Holds a set of weights sorted ascending together with their sum, and instances are
        /// ordered by that sum.
        /// </summary>
        private sealed class WeightCombination : System.IComparable<Weights.WeightCombination> {
            private readonly double[] _weights;
            private readonly double _total;
            public WeightCombination(double pValue)
                : this(null, pValue) {
            }
            public WeightCombination(System.Collections.Generic.IEnumerable<double> pWeights = null, double? pValue = null) {
                System.Collections.Generic.List<double> list = new System.Collections.Generic.List<double>();
                if (pWeights != null)
                    list.AddRange(pWeights);
                if (pValue.HasValue)
                    list.Add(pValue.Value);
                list.Sort();
                _weights = list.ToArray();
                // _total starts at 0 and adds each weight in turn, so an empty set totals 0.
                foreach (double weight in GetWeights())
                    _total = GetTotal() + weight;
            }
            public double[] GetWeights() {
                return _weights;
            }
            public double GetTotal() {
                return _total;
            }
            public static double operator -(Weights.WeightCombination pOther, Weights.WeightCombination pTother) { return pOther.GetTotal() - pTother.GetTotal(); }
            public int CompareTo(Weights.WeightCombination other) {
                double total = GetTotal();
                double? otherTotal = other == null ? default(double?) : other.GetTotal();
                // otherTotal is nullable, so this calls double.CompareTo(object), and a null other
                // boxes to null, which makes the current instance compare as greater.
                return total.CompareTo(otherTotal);
            }
        }
    }
}
