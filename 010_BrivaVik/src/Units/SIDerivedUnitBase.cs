/*
 * Describes a derived unit as a numerator array and a denominator array of base-unit bases, with a
 * symbol built from their symbols. Equality compares both arrays element by element in stored
 * order, which SIDerivedUnits uses to reuse catalog entries. Create produces SIDerivedUnit values
 * bound to this base.
 */
namespace BrivaVik.Units
{
    public class SIDerivedUnitBase : SIUnitBase
    {
        /// <summary>
        /// Stored by reference as passed to the constructor. The Mul and Div getters hand out
        /// shallow copies, so callers cannot reorder the stored arrays.
        /// </summary>
        protected SIBaseUnitBase[] mulBaseUnit;
        // mul [mul_0][mul_1]
        protected SIBaseUnitBase[] divBaseUnit;
        // div [div_0][div_1]
        protected SIUnitBase[] mulPrefUnit;

        protected SIUnitBase[] divPrefUnit;
        public SIBaseUnitBase[] Mul
        {
            get
            {
                return (SIBaseUnitBase[])mulBaseUnit.Clone();
            }
        }
        public SIBaseUnitBase[] Div
        {
            get
            {
                return (SIBaseUnitBase[])divBaseUnit.Clone();
            }
        }

        protected SIDerivedUnitBase(char saveId, string quantity, string symbol, string name) : base(saveId, quantity, symbol, name)
        {

        }
        /// <summary>
        /// Ad hoc bases get save id 'L' and quantity "Custom". The name joins the two array texts
        /// around "]/[".
        /// </summary>
        public SIDerivedUnitBase(SIBaseUnitBase[] mul, SIBaseUnitBase[] div) : base('L', "Custom", unitsToString(mul, div), ArrayTools.ToString(mul) + "]/[" + ArrayTools.ToString(div))
        {
            this.mulBaseUnit = mul;
            this.divBaseUnit = div;
        }
        public SIDerivedUnitBase(char saveId, string quantity, SIBaseUnitBase[] mul, SIBaseUnitBase[] div) : base(saveId, quantity, unitsToString(mul, div), ArrayTools.ToString(mul) + "]/[" + ArrayTools.ToString(div))
        {
            this.mulBaseUnit = mul;
            this.divBaseUnit = div;
        }

        /// <summary>
        /// Each call makes a new unit that shares this base instance.
        /// </summary>
        public override Unit Create()
        {
            return new SIDerivedUnit(this);
        }
        public override Unit Create(double value)
        {
            return new SIDerivedUnit(this, value);
        }

        /// <summary>
        /// Two bases are equal when both arrays match position by position, so the same units in a
        /// different order compare unequal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj is SIDerivedUnitBase)
            {
                SIDerivedUnitBase u = (SIDerivedUnitBase)obj;

                if (isSameArray(this.mulBaseUnit, u.mulBaseUnit) == true &&
                    isSameArray(this.divBaseUnit, u.divBaseUnit) == true)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return mulBaseUnit.GetHashCode() * this.divBaseUnit.GetHashCode();
        }
        /// <summary>
        /// Any product or quotient at this level yields StaticUnits.SIUnit, whatever ub is;
        /// list-based arithmetic happens in SIDerivedUnit.
        /// </summary>
        protected override UnitBase Multiply(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }
        protected override UnitBase Divide(UnitBase ub)
        {
            return StaticUnits.SIUnit;
        }

        /// <summary>
        /// Both lists nonempty gives numerator text, "/", then denominator text. Only a numerator
        /// gives its text alone, only a denominator gives a leading "/", and both empty gives an
        /// empty string.
        /// </summary>
        static string unitsToString(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            string[] As, Bs;
            int i;
            As = new string[a.Length];
            for (i = 0; i < a.Length; i++)
            {
                As[i] = a[i].Symbol;
            }
            // Bs
            Bs = new string[b.Length];
            for (i = 0; i < b.Length; i++)
            {
                Bs[i] = b[i].Symbol;
            }

            if (As.Length != 0 && Bs.Length != 0)
            {
                return ArrayTools.ToString(As, "", "", "") + "/" + ArrayTools.ToString(Bs, "", "", "");
            }
            if (As.Length != 0)
            {
                return ArrayTools.ToString(As, "", "", "");
            }
            if (Bs.Length != 0)
            {
                return "/" + ArrayTools.ToString(Bs, "", "", "");
            }
            return "";
        }
        // 基本単位の配列同士を比較
        bool isSameArray(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            // Different lengths rule out equality before any element is checked. Elements are then
            // compared with != in order.
            if (a.Length != b.Length)
            {
                return false;
            }
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }
            }
            return true;
        }
    }

}
