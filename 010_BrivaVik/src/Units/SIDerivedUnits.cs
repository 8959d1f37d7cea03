/*
 * Keeps a process-wide catalog of derived unit bases and turns numerator and denominator lists
 * into a single base. Create first cancels units found on both sides and returns a lone remaining
 * numerator unit as itself. Otherwise it returns an equal catalog entry or registers the new
 * custom base, so equal lists map to one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrivaVik.Units
{
    static public class SIDerivedUnits
    {
        /// <summary>
        /// Field initializers run before this body, so catalog already exists. Seeding these named
        /// bases makes matching lists resolve to them instead of to new custom bases.
        /// </summary>
        static SIDerivedUnits()
        {
            catalog.Add(StaticUnits.Power);
            catalog.Add(StaticUnits.Conductance);
            catalog.Add(StaticUnits.Voltage);
            catalog.Add(StaticUnits.Velocity);
            catalog.Add(StaticUnits.Resistance);
        }

        static List<SIDerivedUnitBase> catalog = new List<SIDerivedUnitBase>();

        static public SIUnitBase Create(SIBaseUnitBase[] mul, SIBaseUnitBase[] div)
        {
            if (div.Length != 0)
            {
                eraseDuplicationElement(mul, div, out mul, out div);
            }
            // Example: [m, s]/[s] cancels to [m]/[], so the base m is returned rather than a
            // derived base.
            if (div.Length == 0 && mul.Length == 1)
            {
                return mul[0];
            }

            SIDerivedUnitBase customUnitBase = new SIDerivedUnitBase(mul, div);

            for (int i = 0; i < catalog.Count; i++)
            {
                if (customUnitBase.Equals(catalog[i]) == true)
                {
                    return catalog[i];
                }
            }
            // Unmatched lists are added, so the catalog grows by one entry per distinct ordered
            // combination.
            catalog.Add(customUnitBase);
            return customUnitBase;
        }

        /// <summary>
        /// Removes one matching pair at a time and restarts the scan, since RemoveAt shifts
        /// indices. Example: [m, m, s]/[m, s, s] loses m and m, then s and s, leaving [m]/[s].
        /// </summary>
        static private void eraseDuplicationElement(SIBaseUnitBase[] mul, SIBaseUnitBase[] div, out SIBaseUnitBase[] sMul, out SIBaseUnitBase[] sDiv)
        {
            bool notAllEraced = true;

            List<SIBaseUnitBase> l_mul = new List<SIBaseUnitBase>(mul),
                                 l_div = new List<SIBaseUnitBase>(div);

            while (notAllEraced == true)
            {
                notAllEraced = false;
                for (int idx_mul = 0; idx_mul < l_mul.Count; idx_mul++)
                {
                    for (int idx_div = 0; idx_div < l_div.Count; idx_div++)
                    {
                        if (l_mul[idx_mul] == l_div[idx_div])
                        {
                            l_mul.RemoveAt(idx_mul);
                            l_div.RemoveAt(idx_div);
                            notAllEraced = true; // mul,div両方からerace true == 
                            break;
                        }
                    }
                    if (notAllEraced == true)
                    {
                        break;
                    }
                }
            }
            sMul = l_mul.ToArray();
            sDiv = l_div.ToArray();
        }
    }
}
