namespace Velbebex.Automotive.Properties {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    internal sealed partial class Resources {

        private static global::System.Resources.ResourceManager resourceManager;

        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager GetResourceManager() {
            if ((Resources.resourceManager == null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.Lookup(13362), typeof(Resources).Assembly);
                Resources.resourceManager = temp;
            }
            return Resources.resourceManager;
        }

        internal static global::System.Globalization.CultureInfo GetCulture() {
            return Resources.resourceCulture;
        }

        internal static void SetCulture(global::System.Globalization.CultureInfo value) {
            Resources.resourceCulture = value;
        }

        internal static string GetLocalizedString01() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14303), Resources.resourceCulture);
        }

        internal static string GetLocalizedString02() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14306), Resources.resourceCulture);
        }

        internal static string GetLocalizedString03() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14256), Resources.resourceCulture);
        }

        internal static string GetLocalizedString04() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14160), Resources.resourceCulture);
        }

        internal static string GetLocalizedString05() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14204), Resources.resourceCulture);
        }

        internal static string GetLocalizedString06() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14109), Resources.resourceCulture);
        }

        internal static string GetLocalizedString07() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14117), Resources.resourceCulture);
        }

        internal static string GetLocalizedString08() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14030), Resources.resourceCulture);
        }

        internal static string GetLocalizedString09() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(13974), Resources.resourceCulture);
        }

        internal static string GetLocalizedString10() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14004), Resources.resourceCulture);
        }

        internal static string GetLocalizedString11() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(13895), Resources.resourceCulture);
        }

        internal static string GetLocalizedString12() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(13930), Resources.resourceCulture);
        }

        internal static string GetLocalizedString13() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(13884), Resources.resourceCulture);
        }

        internal static string GetLocalizedString14() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14734), Resources.resourceCulture);
        }

        internal static string GetLocalizedString15() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14684), Resources.resourceCulture);
        }

        internal static string GetLocalizedString16() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14713), Resources.resourceCulture);
        }

        internal static string GetLocalizedString17() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14604), Resources.resourceCulture);
        }

        internal static string GetLocalizedString18() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14571), Resources.resourceCulture);
        }

        internal static string GetLocalizedString19() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14477), Resources.resourceCulture);
        }

        internal static string GetLocalizedString20() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14450), Resources.resourceCulture);
        }

        internal static string GetLocalizedString21() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14394), Resources.resourceCulture);
        }

        internal static string GetLocalizedString22() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15250), Resources.resourceCulture);
        }

        internal static string GetLocalizedString23() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15175), Resources.resourceCulture);
        }

        internal static string GetLocalizedString24() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15109), Resources.resourceCulture);
        }

        internal static string GetLocalizedString25() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15071), Resources.resourceCulture);
        }

        internal static string GetLocalizedString26() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14978), Resources.resourceCulture);
        }

        internal static string GetLocalizedString27() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14966), Resources.resourceCulture);
        }

        internal static string GetLocalizedString28() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(14903), Resources.resourceCulture);
        }

        internal static string GetLocalizedString29() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15855), Resources.resourceCulture);
        }

        internal static string GetLocalizedString30() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15702), Resources.resourceCulture);
        }

        internal static string GetLocalizedString31() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15616), Resources.resourceCulture);
        }

        internal static string GetLocalizedString32() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15554), Resources.resourceCulture);
        }

        internal static string GetLocalizedString33() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15597), Resources.resourceCulture);
        }

        internal static string GetLocalizedString34() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15500), Resources.resourceCulture);
        }

        internal static string GetLocalizedString35() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15445), Resources.resourceCulture);
        }

        internal static string GetLocalizedString36() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15485), Resources.resourceCulture);
        }

        internal static string GetLocalizedString37() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15376), Resources.resourceCulture);
        }

        internal static string GetLocalizedString38() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16324), Resources.resourceCulture);
        }

        internal static string GetLocalizedString39() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16284), Resources.resourceCulture);
        }

        internal static string GetLocalizedString40() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16150), Resources.resourceCulture);
        }

        internal static string GetLocalizedString41() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16084), Resources.resourceCulture);
        }

        internal static string GetLocalizedString42() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16075), Resources.resourceCulture);
        }

        internal static string GetLocalizedString43() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16018), Resources.resourceCulture);
        }

        internal static string GetLocalizedString44() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(16052), Resources.resourceCulture);
        }

        internal static string GetLocalizedString45() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(15974), Resources.resourceCulture);
        }

        internal static string GetLocalizedString46() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8703), Resources.resourceCulture);
        }

        internal static string GetLocalizedString47() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8599), Resources.resourceCulture);
        }

        internal static string GetLocalizedString48() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8524), Resources.resourceCulture);
        }

        internal static string GetLocalizedString49() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8557), Resources.resourceCulture);
        }

        internal static string GetLocalizedString50() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8507), Resources.resourceCulture);
        }

        internal static string GetLocalizedString51() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8288), Resources.resourceCulture);
        }

        internal static string GetLocalizedString52() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8205), Resources.resourceCulture);
        }

        internal static string GetLocalizedString53() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9118), Resources.resourceCulture);
        }

        internal static string GetLocalizedString54() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9053), Resources.resourceCulture);
        }

        internal static string GetLocalizedString55() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9060), Resources.resourceCulture);
        }

        internal static string GetLocalizedString56() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8927), Resources.resourceCulture);
        }

        internal static string GetLocalizedString57() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8849), Resources.resourceCulture);
        }

        internal static string GetLocalizedString58() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8799), Resources.resourceCulture);
        }

        internal static string GetLocalizedString59() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(8735), Resources.resourceCulture);
        }

        internal static string GetLocalizedString60() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9716), Resources.resourceCulture);
        }

        internal static string GetLocalizedString61() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9619), Resources.resourceCulture);
        }

        internal static string GetLocalizedString62() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9638), Resources.resourceCulture);
        }

        internal static string GetLocalizedString63() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9641), Resources.resourceCulture);
        }

        internal static string GetLocalizedString64() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9588), Resources.resourceCulture);
        }

        internal static string GetLocalizedString65() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9582), Resources.resourceCulture);
        }

        internal static string GetLocalizedString66() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9348), Resources.resourceCulture);
        }

        internal static string GetLocalizedString67() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9400), Resources.resourceCulture);
        }

        internal static string GetLocalizedString68() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10202), Resources.resourceCulture);
        }

        internal static string GetLocalizedString69() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10118), Resources.resourceCulture);
        }

        internal static string GetLocalizedString70() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9929), Resources.resourceCulture);
        }

        internal static string GetLocalizedString71() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(9794), Resources.resourceCulture);
        }

        internal static string GetLocalizedString72() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10747), Resources.resourceCulture);
        }

        internal static string GetLocalizedString73() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10664), Resources.resourceCulture);
        }

        internal static string GetLocalizedString74() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10536), Resources.resourceCulture);
        }

        internal static string GetLocalizedString75() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10270), Resources.resourceCulture);
        }

        internal static string GetLocalizedString76() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10286), Resources.resourceCulture);
        }

        internal static string GetLocalizedString77() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11261), Resources.resourceCulture);
        }

        internal static string GetLocalizedString78() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11238), Resources.resourceCulture);
        }

        internal static string GetLocalizedString79() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11242), Resources.resourceCulture);
        }

        internal static string GetLocalizedString80() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11199), Resources.resourceCulture);
        }

        internal static string GetLocalizedString81() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10918), Resources.resourceCulture);
        }

        internal static string GetLocalizedString82() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(10879), Resources.resourceCulture);
        }

        internal static string GetLocalizedString83() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11710), Resources.resourceCulture);
        }

        internal static string GetLocalizedString84() {
            return Resources.GetResourceManager().GetString(global::StringTable.Lookup(11526), Resources.resourceCulture);
        }
    }
}
