/*
 * Implements arithmetic for units whose base is a derived numerator/denominator base. Addition,
 * subtraction and negation clone the left operand and change only its value. Multiplication and
 * division split each operand into numerator and denominator arrays of base-unit bases and merge
 * them. They then call SIDerivedUnits.Create, which cancels common factors and returns either a
 * bare base unit or a shared catalog entry, so a product may come back as a base unit rather than
 * an SIDerivedUnit.
 */
using System;

using BrivaVik.Signals;

using Velbebex;
using Velbebex.Numerics;
using System.Collections.Generic;

namespace BrivaVik.Units
{
    /// <summary>
    /// Pairs a value with an SIDerivedUnitBase. Clones share that base instance rather than copying
    /// it.
    /// </summary>
    public class SIDerivedUnit : SIUnit
    {
        /// <summary>
        /// Negation works on a clone, so u itself is left unchanged. A null operand throws
        /// NullReferenceException from Clone.
        /// </summary>
        public static SIDerivedUnit operator -(SIDerivedUnit u)
        {
            SIDerivedUnit u1 = u.Clone();
            u1.Value = -u1.Value;
            return u1;
        }

        public static SIDerivedUnit operator +(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            if (u0 == null)
            {
                throw new ArgumentNullException(nameof(u0));
            }
            if (u1 == null)
            {
                throw new ArgumentNullException(nameof (u1));
            }

            // Only the runtime types are compared, not the unit bases. The result is a clone of
            // u0, so it keeps u0's unit base.
            if (u0.GetType() == u1.GetType())
            {
                SIDerivedUnit u;

                u = u0.Clone();
                u.Value = u0.Value + u1.Value;

                return u;
            }
            else
            {
                // Mismatched types throw a plain Exception whose message names both types in the
                // form [A]+[B].
                throw new Exception("[" + u0.GetType() + "]+[" + u1.GetType() + "]");
            }
        }
        public static SIDerivedUnit operator -(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            if (u0 == null)
            {
                throw new ArgumentNullException(nameof (u0));
            }
            if (u1 == null)
            {
                throw new ArgumentNullException(nameof(u1));
            }

            // Same rule as addition: the types must match, and the difference keeps u0's unit
            // base.
            if (u0.GetType() == u1.GetType())
            {
                SIDerivedUnit u;

                u = u0.Clone();
                u.Value = u0.Value - u1.Value;

                return u;
            }
            else
            {
                throw new Exception("[" + u0.GetType() + "]-[" + u1.GetType() + "]");
            }
        }

        /// <summary>
        /// Overload resolution picks the derived-by-derived Multiply. Its casts expect both bases
        /// to be SIDerivedUnitBase.
        /// </summary>
        public static SIUnit operator *(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            return Multiply(u0, u1);
        }
        public static SIUnit operator *(SIDerivedUnit u0, SIBaseUnit u1)
        {
            return Multiply(u0, u1);
        }
        /// <summary>
        /// The operands are swapped to reach the derived-by-base overload. Add sorts the numerator,
        /// so the base arrays come out the same either way.
        /// </summary>
        public static SIUnit operator *(SIBaseUnit u0, SIDerivedUnit u1)
        {
            return Multiply(u1, u0);
        }

        /// <summary>
        /// Only derived-by-derived division has an operator; mixed cases must call the Divide
        /// overloads directly.
        /// </summary>
        public static SIUnit operator /(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            return Divide(u0, u1);
        }

        /// <summary>
        /// General form for any two units: each operand becomes numerator and denominator lists,
        /// the lists are concatenated with u0 first, and Create cancels matching entries. Example:
        /// (m/s) * s gives [m, s]/[s], which cancels to [m]/[] and so returns the base unit m.
        /// </summary>
        public static SIUnit Multiply(SIUnit u0, SIUnit u1)
        {
            SIBaseUnitBase[] mu0 = null;
            SIBaseUnitBase[] du0 = null;
            SIBaseUnitBase[] mu1 = null;
            SIBaseUnitBase[] du1 = null;
            
            // u0を[mu0]/[du0]形式に分解
            if (u0.Base is SIBaseUnitBase)
            {
                mu0 = new SIBaseUnitBase[] { (SIBaseUnitBase)u0.Base };
                du0 = new SIBaseUnitBase[] { };
            }
            else if (u0.Base is SIDerivedUnitBase)
            {
                // Mul and Div return copies, so the CopyTo calls below never touch the stored
                // arrays.
                mu0 = ((SIDerivedUnitBase)(u0.Base)).Mul;
                du0 = ((SIDerivedUnitBase)(u0.Base)).Div;
            }
            // u1を[mu1]/[du1]形式に分解
            if (u1.Base is SIBaseUnitBase)
            {
                mu1 = new SIBaseUnitBase[] { (SIBaseUnitBase)u1.Base };
                du1 = new SIBaseUnitBase[] { };
            }
            else if (u1.Base is SIDerivedUnitBase)
            {
                mu1 = ((SIDerivedUnitBase)(u1.Base)).Mul;
                du1 = ((SIDerivedUnitBase)(u1.Base)).Div;
            }

            // Unlike Concat, these merged arrays are not sorted, so their order follows u0 then
            // u1. The catalog lookup compares arrays position by position.
            SIBaseUnitBase[] mResult = new SIBaseUnitBase[mu0.Length + mu1.Length];
            SIBaseUnitBase[] dResult = new SIBaseUnitBase[du0.Length + du1.Length];
            // u0とu1の乗算した結果の[Mul]配列を作成
            mu0.CopyTo(mResult, 0);
            mu1.CopyTo(mResult, mu0.Length);
            // u0とu1の乗算した結果の[Div]配列を作成
            du0.CopyTo(dResult, 0);
            du1.CopyTo(dResult, du0.Length);
            // 配列からSIBaseUnitBaseを作成し返す
            return (SIUnit)SIDerivedUnits.Create(mResult, dResult).Create(u0.Value * u1.Value);
        }
        /// <summary>
        /// Both bases are cast to SIDerivedUnitBase, so an operand with another kind of base throws
        /// InvalidCastException.
        /// </summary>
        public static SIUnit Multiply(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            SIBaseUnitBase[] Mul, Div;
            // u0の分母にu1の分子を乗算して加えた値と
            // u0の分子にu1の分母を乗算して加えた値から
            // 2つ（u0,u1）の乗算した結果のSIUnitを作成し返す
            Mul = Concat(((SIDerivedUnitBase)(u0.Base)).Mul, ((SIDerivedUnitBase)(u1.Base)).Mul);
            Div = Concat(((SIDerivedUnitBase)(u0.Base)).Div, ((SIDerivedUnitBase)(u1.Base)).Div);
            return (SIUnit)SIDerivedUnits.Create(Mul, Div).Create(u0.Value * u1.Value);
        }
        /// <summary>
        /// u1's base joins u0's numerator via Add, which re-sorts it. u0's denominator is passed on
        /// as is.
        /// </summary>
        public static SIUnit Multiply(SIDerivedUnit u0, SIBaseUnit u1)
        {
            SIBaseUnitBase[] Mul, Div;
            // u0の分子にu1を乗算して加えた値と
            // u0の分母から2つの乗算した結果のSIUnitを作成し返す
            Mul = Add(((SIDerivedUnitBase)(u0.Base)).Mul, (SIBaseUnitBase)u1.Base);
            Div = ((SIDerivedUnitBase)(u0.Base)).Div;
            return (SIUnit)SIDerivedUnits.Create(Mul, Div).Create(u0.Value * u1.Value);
        }

        /// <summary>
        /// Division crosses the lists: u0's numerator plus u1's denominator go on top, and u0's
        /// denominator plus u1's numerator go below. Example: (m/s) / m gives [m]/[s, m], which
        /// cancels to an empty numerator over [s].
        /// </summary>
        public static SIUnit Divide(SIUnit u0, SIUnit u1)
        {
            SIBaseUnitBase[] mu0 = null;
            SIBaseUnitBase[] du0 = null;
            SIBaseUnitBase[] mu1 = null;
            SIBaseUnitBase[] du1 = null;

            // u0を[mu0]/[du0]形式に分解
            if (u0.Base is SIBaseUnitBase)
            {
                mu0 = new SIBaseUnitBase[] { (SIBaseUnitBase)u0.Base };
                du0 = new SIBaseUnitBase[] { };
            }
            else if (u0.Base is SIDerivedUnitBase)
            {
                mu0 = ((SIDerivedUnitBase)(u0.Base)).Mul;
                du0 = ((SIDerivedUnitBase)(u0.Base)).Div;
            }
            // u1を[mu1]/[du1]形式に分解
            if (u1.Base is SIBaseUnitBase)
            {
                mu1 = new SIBaseUnitBase[] { (SIBaseUnitBase)u1.Base };
                du1 = new SIBaseUnitBase[] { };
            }
            else if (u1.Base is SIDerivedUnitBase)
            {
                mu1 = ((SIDerivedUnitBase)(u1.Base)).Mul;
                du1 = ((SIDerivedUnitBase)(u1.Base)).Div;
            }

            SIBaseUnitBase[] mResult = new SIBaseUnitBase[mu0.Length + du1.Length];
            SIBaseUnitBase[] dResult = new SIBaseUnitBase[du0.Length + mu1.Length];

            // u0の[Mul]配列とu1の[Div]配列を乗算した結果の[Mul]配列を作成
            mu0.CopyTo(mResult, 0);
            du1.CopyTo(mResult, mu0.Length);
            // u0の[Div]配列とu1の[Mul]配列を乗算した結果の[Div]配列を作成
            du0.CopyTo(dResult, 0);
            mu1.CopyTo(dResult, du0.Length);
            // 配列からSIUnitを作成し返す
            return (SIUnit)SIDerivedUnits.Create(mResult, dResult).Create(u0.Value / u1.Value);
        }
        /// <summary>
        /// Uses the same cross-over as the general form, but through Concat, so both lists are
        /// sorted.
        /// </summary>
        public static SIUnit Divide(SIDerivedUnit u0, SIDerivedUnit u1)
        {
            SIBaseUnitBase[] Mul, Div;
            //u0の分子にu1の分子を乗算して分母に加えた値と
            //u0の分母にu1の分母を乗算して分子に加えた値から
            // 2つ（u0,u1）の乗算した結果のSIUnitを作成し返す
            Mul = Concat(((SIDerivedUnitBase)(u0.Base)).Mul, ((SIDerivedUnitBase)(u1.Base)).Div);
            Div = Concat(((SIDerivedUnitBase)(u0.Base)).Div, ((SIDerivedUnitBase)(u1.Base)).Mul);
            return (SIUnit)SIDerivedUnits.Create(Mul, Div).Create(u0.Value / u1.Value);
        }
        /// <summary>
        /// u1 goes into the denominator; the numerator is already a copy from the Mul getter.
        /// </summary>
        public static SIUnit Divide(SIDerivedUnit u0, SIBaseUnit u1)
        {
            SIBaseUnitBase[] Mul, Div;
            // u0の分子にu1を分母に加えて乗算した値と
            // u0の分母の要素を1つ増やした値から2つの乗算した結果の
            // SIUnitを作成し返す
            Mul = ((SIDerivedUnitBase)(u0.Base)).Mul;
            Div = Add(((SIDerivedUnitBase)(u0.Base)).Div, (SIBaseUnitBase)u1.Base);

            return (SIUnit)SIDerivedUnits.Create(Mul, Div).Create(u0.Value / u1.Value);
        }
        /// <summary>
        /// Inverts u1: u1's denominator plus u0 becomes the numerator, and u1's numerator becomes
        /// the denominator. Example: s / (m/s) gives [s, s]/[m].
        /// </summary>
        public static SIUnit Divide(SIBaseUnit u0, SIDerivedUnit u1)
        {
            SIBaseUnitBase[] Mul, Div;
            // u0の分子の要素を1つ増やし、u1の分母を分子にを加えて乗算した値と
            // u1の分母の要素を1つ増やした値から2つの乗算した結果の
            // SIUnitを作成し返す
            Mul = Add(((SIDerivedUnitBase)(u1.Base)).Div, (SIBaseUnitBase)u0.Base);
            Div = ((SIDerivedUnitBase)(u1.Base)).Mul;
            return (SIUnit)SIDerivedUnits.Create(Mul, Div).Create(u0.Value / u1.Value);
        }

        /// <summary>
        /// Returns a new array one longer than units, with unit included and then sorted; units
        /// itself is not modified.
        /// </summary>
        private static SIBaseUnitBase[] Add(SIBaseUnitBase[] units, SIBaseUnitBase unit)
        {
            SIBaseUnitBase[] result = new SIBaseUnitBase[units.Length + 1];
            units.CopyTo(result, 0);
            result[result.Length - 1] = unit;
            Array.Sort(result);
            return result;
        }
        /// <summary>
        /// Sorting makes the merged result independent of which operand came first, which matters
        /// because catalog equality is positional.
        /// </summary>
        private static SIBaseUnitBase[] Concat(SIBaseUnitBase[] a, SIBaseUnitBase[] b)
        {
            SIBaseUnitBase[] result = new SIBaseUnitBase[a.Length + b.Length];
            a.CopyTo(result, 0);
            b.CopyTo(result, a.Length);
            Array.Sort(result);
            return result;
        }

        /// <summary>
        /// Shared by reference between clones and with the SIDerivedUnits catalog. The protected
        /// constructors leave it null.
        /// </summary>
        protected SIDerivedUnitBase _unitBase;
        protected override UnitBase UnitBase
        {
            get
            {
                return _unitBase;
            }
        }
        /// <summary>
        /// Hides the base Clone to return the derived type, going through the virtual clone so that
        /// the runtime type's copy is made.
        /// </summary>
        public new SIDerivedUnit Clone()
        {
            return (SIDerivedUnit)clone();
        }
        protected override object clone()
        {
            return new SIDerivedUnit(this);
        }

        protected SIDerivedUnit()
        {
        }
        protected SIDerivedUnit(double value) : base(value)
        {
        }
        protected SIDerivedUnit(PrefixTypes st) : base(st)
        {
        }
        protected SIDerivedUnit(PrefixTypes st, double value) : base(st, value)
        {
        }

        public SIDerivedUnit(SIDerivedUnitBase unitBase)
        {
            _unitBase = unitBase;
        }
        public SIDerivedUnit(SIDerivedUnit u) : base(u)
        {
            _unitBase = u._unitBase;
        }

        public SIDerivedUnit(SIDerivedUnitBase unitBase, double value) : base(value)
        {
            _unitBase = unitBase;
        }
        public SIDerivedUnit(SIDerivedUnitBase unitBase, PrefixTypes st) : base(st)
        {
            _unitBase = unitBase;
        }
        public SIDerivedUnit(SIDerivedUnitBase unitBase, PrefixTypes st, double value) : base(st, value)
        {
            _unitBase = unitBase;
        }
    }
}
