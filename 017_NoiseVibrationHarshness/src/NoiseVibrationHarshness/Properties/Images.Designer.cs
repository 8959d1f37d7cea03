namespace NoiseVibrationHarshness.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    internal sealed class Images {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Images() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringLookup.itb(59772), typeof(Images).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
        
        /// <summary>
        ///   Returns the culture used for all resource lookups of this class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo GetCulture() {
            return resourceCulture;
        }
        
        /// <summary>
        ///   Sets the culture used for all resource lookups of this class.
        /// </summary>
        internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
            resourceCulture = culture;
        }
        
        internal static System.Drawing.Bitmap GetBitmap01() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59711), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap02() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59590), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap03() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59541), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap04() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59515), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap05() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59406), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap06() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60363), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap07() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60295), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap08() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60271), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap09() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60159), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap10() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60101), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap11() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(60057), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap12() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59985), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap13() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58864), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap14() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58838), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap15() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58811), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap16() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58769), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap17() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58746), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap18() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58709), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap19() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58671), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap AWD {
            get {
                object obj = GetResourceManager().GetObject(StringLookup.itb(58592), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GetBitmap20() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58596), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap21() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58579), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap22() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58570), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap23() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58535), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap24() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58431), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap25() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58380), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap26() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(59082), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap27() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58949), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap28() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57703), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap29() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57632), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap30() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57426), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap31() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57374), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap32() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58357), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap33() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(58280), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap Front_TravelDirection {
            get {
                object obj = GetResourceManager().GetObject(StringLookup.itb(58090), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FWD {
            get {
                object obj = GetResourceManager().GetObject(StringLookup.itb(58055), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GetBitmap34() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57964), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap35() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(57877), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap36() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65004), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static string GetText() {
            return GetResourceManager().GetString(StringLookup.itb(64896), resourceCulture);
        }
        
        internal static System.Drawing.Bitmap GetBitmap37() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64754), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap38() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64733), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap39() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64635), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap40() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64554), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static byte[] GetBytesResource() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65514), resourceCulture);
            return ((byte[])(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap41() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65454), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap42() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65394), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap43() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65350), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap44() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(65121), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap Rear_TravelDirection {
            get {
                object obj = GetResourceManager().GetObject(StringLookup.itb(65032), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap RWD {
            get {
                object obj = GetResourceManager().GetObject(StringLookup.itb(63704), resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GetBitmap45() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(63689), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap46() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(63626), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap47() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(63576), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap48() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64490), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap49() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64474), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap50() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64476), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap51() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64454), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
        
        internal static System.Drawing.Bitmap GetBitmap52() {
            object obj = GetResourceManager().GetObject(StringLookup.itb(64460), resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
