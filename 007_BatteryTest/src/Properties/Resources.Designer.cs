namespace BatteryTest.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal sealed class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager GetResourceManager()
        {
            if (object.ReferenceEquals(resourceMan, null))
            {
                resourceMan = new global::System.Resources.ResourceManager("BatteryTest.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }

        internal static global::System.Globalization.CultureInfo GetCulture()
        {
            return resourceCulture;
        }

        internal static void SetCulture(global::System.Globalization.CultureInfo value)
        {
            resourceCulture = value;
        }

        internal static string ResourceText001()
        {
            return GetResourceManager().GetString("ResourceText001", resourceCulture);
        }

        internal static string ResourceText002()
        {
            return GetResourceManager().GetString("ResourceText002", resourceCulture);
        }

        internal static string ResourceText003()
        {
            return GetResourceManager().GetString("ResourceText003", resourceCulture);
        }

        internal static string ResourceText004()
        {
            return GetResourceManager().GetString("ResourceText004", resourceCulture);
        }

        internal static string ResourceText005()
        {
            return GetResourceManager().GetString("ResourceText005", resourceCulture);
        }

        internal static string ResourceText006()
        {
            return GetResourceManager().GetString("ResourceText006", resourceCulture);
        }

        internal static string ResourceText007()
        {
            return GetResourceManager().GetString("ResourceText007", resourceCulture);
        }

        internal static string ResourceText008()
        {
            return GetResourceManager().GetString("ResourceText008", resourceCulture);
        }

        internal static string ResourceText009()
        {
            return GetResourceManager().GetString("ResourceText009", resourceCulture);
        }

        internal static string ResourceText010()
        {
            return GetResourceManager().GetString("ResourceText010", resourceCulture);
        }

        internal static string ResourceText011()
        {
            return GetResourceManager().GetString("ResourceText011", resourceCulture);
        }

        internal static string ResourceText012()
        {
            return GetResourceManager().GetString("ResourceText012", resourceCulture);
        }

        internal static string ResourceText013()
        {
            return GetResourceManager().GetString("ResourceText013", resourceCulture);
        }

        internal static string ResourceText014()
        {
            return GetResourceManager().GetString("ResourceText014", resourceCulture);
        }

        internal static string ResourceText015()
        {
            return GetResourceManager().GetString("ResourceText015", resourceCulture);
        }

        internal static string ResourceText016()
        {
            return GetResourceManager().GetString("ResourceText016", resourceCulture);
        }

        internal static string ResourceText017()
        {
            return GetResourceManager().GetString("ResourceText017", resourceCulture);
        }

        internal static string ResourceText018()
        {
            return GetResourceManager().GetString("ResourceText018", resourceCulture);
        }

        internal static string ResourceText019()
        {
            return GetResourceManager().GetString("ResourceText019", resourceCulture);
        }

        internal static string ResourceText020()
        {
            return GetResourceManager().GetString("ResourceText020", resourceCulture);
        }

        internal static string ResourceText021()
        {
            return GetResourceManager().GetString("ResourceText021", resourceCulture);
        }

        internal static string ResourceText022()
        {
            return GetResourceManager().GetString("ResourceText022", resourceCulture);
        }

        internal static string ResourceText023()
        {
            return GetResourceManager().GetString("ResourceText023", resourceCulture);
        }

        internal static string ResourceText024()
        {
            return GetResourceManager().GetString("ResourceText024", resourceCulture);
        }

        internal static string ResourceText025()
        {
            return GetResourceManager().GetString("ResourceText025", resourceCulture);
        }

        internal static string ResourceText026()
        {
            return GetResourceManager().GetString("ResourceText026", resourceCulture);
        }

        internal static string ResourceText027()
        {
            return GetResourceManager().GetString("ResourceText027", resourceCulture);
        }

        internal static string ResourceText028()
        {
            return GetResourceManager().GetString("ResourceText028", resourceCulture);
        }

        internal static string ResourceText029()
        {
            return GetResourceManager().GetString("ResourceText029", resourceCulture);
        }

        internal static string ResourceText030()
        {
            return GetResourceManager().GetString("ResourceText030", resourceCulture);
        }

        internal static string ResourceText031()
        {
            return GetResourceManager().GetString("ResourceText031", resourceCulture);
        }

        internal static string ResourceText032()
        {
            return GetResourceManager().GetString("ResourceText032", resourceCulture);
        }

        internal static string ResourceText033()
        {
            return GetResourceManager().GetString("ResourceText033", resourceCulture);
        }

        internal static string ResourceText034()
        {
            return GetResourceManager().GetString("ResourceText034", resourceCulture);
        }

        internal static string ResourceText035()
        {
            return GetResourceManager().GetString("ResourceText035", resourceCulture);
        }

        internal static string ResourceText036()
        {
            return GetResourceManager().GetString("ResourceText036", resourceCulture);
        }

        internal static string ResourceText037()
        {
            return GetResourceManager().GetString("ResourceText037", resourceCulture);
        }

        internal static string ResourceText038()
        {
            return GetResourceManager().GetString("ResourceText038", resourceCulture);
        }

        internal static string ResourceText039()
        {
            return GetResourceManager().GetString("ResourceText039", resourceCulture);
        }

        internal static string ResourceText040()
        {
            return GetResourceManager().GetString("ResourceText040", resourceCulture);
        }

        internal static string ResourceText041()
        {
            return GetResourceManager().GetString("ResourceText041", resourceCulture);
        }

        internal static string ResourceText042()
        {
            return GetResourceManager().GetString("ResourceText042", resourceCulture);
        }

        internal static string ResourceText043()
        {
            return GetResourceManager().GetString("ResourceText043", resourceCulture);
        }

        internal static string ResourceText044()
        {
            return GetResourceManager().GetString("ResourceText044", resourceCulture);
        }

        internal static string ResourceText045()
        {
            return GetResourceManager().GetString("ResourceText045", resourceCulture);
        }

        internal static string ResourceText046()
        {
            return GetResourceManager().GetString("ResourceText046", resourceCulture);
        }

        internal static string ResourceText047()
        {
            return GetResourceManager().GetString("ResourceText047", resourceCulture);
        }

        internal static string ResourceText048()
        {
            return GetResourceManager().GetString("ResourceText048", resourceCulture);
        }

        internal static string ResourceText049()
        {
            return GetResourceManager().GetString("ResourceText049", resourceCulture);
        }

        internal static string ResourceText050()
        {
            return GetResourceManager().GetString("ResourceText050", resourceCulture);
        }

        internal static string ResourceText051()
        {
            return GetResourceManager().GetString("ResourceText051", resourceCulture);
        }

        internal static string ResourceText052()
        {
            return GetResourceManager().GetString("ResourceText052", resourceCulture);
        }

        internal static string ResourceText053()
        {
            return GetResourceManager().GetString("ResourceText053", resourceCulture);
        }

        internal static string ResourceText054()
        {
            return GetResourceManager().GetString("ResourceText054", resourceCulture);
        }

        internal static string ResourceText055()
        {
            return GetResourceManager().GetString("ResourceText055", resourceCulture);
        }

        internal static string ResourceText056()
        {
            return GetResourceManager().GetString("ResourceText056", resourceCulture);
        }

        internal static string ResourceText057()
        {
            return GetResourceManager().GetString("ResourceText057", resourceCulture);
        }

        internal static string ResourceText058()
        {
            return GetResourceManager().GetString("ResourceText058", resourceCulture);
        }

        internal static string ResourceText059()
        {
            return GetResourceManager().GetString("ResourceText059", resourceCulture);
        }

        internal static string ResourceText060()
        {
            return GetResourceManager().GetString("ResourceText060", resourceCulture);
        }

        internal static string ResourceText061()
        {
            return GetResourceManager().GetString("ResourceText061", resourceCulture);
        }

        internal static string ResourceText062()
        {
            return GetResourceManager().GetString("ResourceText062", resourceCulture);
        }

        internal static string ResourceText063()
        {
            return GetResourceManager().GetString("ResourceText063", resourceCulture);
        }

        internal static string ResourceText064()
        {
            return GetResourceManager().GetString("ResourceText064", resourceCulture);
        }

        internal static string ResourceText065()
        {
            return GetResourceManager().GetString("ResourceText065", resourceCulture);
        }

        internal static string ResourceText066()
        {
            return GetResourceManager().GetString("ResourceText066", resourceCulture);
        }

        internal static string ResourceText067()
        {
            return GetResourceManager().GetString("ResourceText067", resourceCulture);
        }

        internal static string ResourceText068()
        {
            return GetResourceManager().GetString("ResourceText068", resourceCulture);
        }

        internal static string ResourceText069()
        {
            return GetResourceManager().GetString("ResourceText069", resourceCulture);
        }

        internal static string ResourceText070()
        {
            return GetResourceManager().GetString("ResourceText070", resourceCulture);
        }

        internal static string ResourceText071()
        {
            return GetResourceManager().GetString("ResourceText071", resourceCulture);
        }

        internal static string ResourceText072()
        {
            return GetResourceManager().GetString("ResourceText072", resourceCulture);
        }

        internal static string ResourceText073()
        {
            return GetResourceManager().GetString("ResourceText073", resourceCulture);
        }

        internal static string ResourceText074()
        {
            return GetResourceManager().GetString("ResourceText074", resourceCulture);
        }

        internal static string ResourceText075()
        {
            return GetResourceManager().GetString("ResourceText075", resourceCulture);
        }

        internal static string ResourceText076()
        {
            return GetResourceManager().GetString("UnknownBatteryTestParamStreamFormat", resourceCulture);
        }

        internal static string ResourceText077()
        {
            return GetResourceManager().GetString("ResourceText077", resourceCulture);
        }

        internal static string ResourceText078()
        {
            return GetResourceManager().GetString("ResourceText078", resourceCulture);
        }

        internal static string ResourceText079()
        {
            return GetResourceManager().GetString("ResourceText079", resourceCulture);
        }

        internal static string ResourceText080()
        {
            return GetResourceManager().GetString("ResourceText080", resourceCulture);
        }

        internal static string ResourceText081()
        {
            return GetResourceManager().GetString("ResourceText081", resourceCulture);
        }

        internal static string ResourceText082()
        {
            return GetResourceManager().GetString("ResourceText082", resourceCulture);
        }

        internal static string ResourceText083()
        {
            return GetResourceManager().GetString("ResourceText083", resourceCulture);
        }

        internal static string ResourceText084()
        {
            return GetResourceManager().GetString("ResourceText084", resourceCulture);
        }

        internal static string ResourceText085()
        {
            return GetResourceManager().GetString("ResourceText085", resourceCulture);
        }

        internal static string ResourceText086()
        {
            return GetResourceManager().GetString("ResourceText086", resourceCulture);
        }

        internal static string ResourceText087()
        {
            return GetResourceManager().GetString("ResourceText087", resourceCulture);
        }

        internal static string ResourceText088()
        {
            return GetResourceManager().GetString("ResourceText088", resourceCulture);
        }

        internal static string ResourceText089()
        {
            return GetResourceManager().GetString("ResourceText089", resourceCulture);
        }

        internal static string ResourceText090()
        {
            return GetResourceManager().GetString("ResourceText090", resourceCulture);
        }

        internal static string ResourceText091()
        {
            return GetResourceManager().GetString("ResourceText091", resourceCulture);
        }

        internal static string ResourceText092()
        {
            return GetResourceManager().GetString("ResourceText092", resourceCulture);
        }

        internal static string ResourceText093()
        {
            return GetResourceManager().GetString("ResourceText093", resourceCulture);
        }

        internal static string ResourceText094()
        {
            return GetResourceManager().GetString("ResourceText094", resourceCulture);
        }

        internal static string ResourceText095()
        {
            return GetResourceManager().GetString("ResourceText095", resourceCulture);
        }

        internal static string ResourceText096()
        {
            return GetResourceManager().GetString("ResourceText096", resourceCulture);
        }

        internal static string ResourceText097()
        {
            return GetResourceManager().GetString("ResourceText097", resourceCulture);
        }

        internal static string ResourceText098()
        {
            return GetResourceManager().GetString("ResourceText098", resourceCulture);
        }

        internal static string ResourceText099()
        {
            return GetResourceManager().GetString("ResourceText099", resourceCulture);
        }

        internal static string ResourceText100()
        {
            return GetResourceManager().GetString("ResourceText100", resourceCulture);
        }

        internal static string ResourceText101()
        {
            return GetResourceManager().GetString("ResourceText101", resourceCulture);
        }

        internal static string ResourceText102()
        {
            return GetResourceManager().GetString("ResourceText102", resourceCulture);
        }

        internal static string ResourceText103()
        {
            return GetResourceManager().GetString("ResourceText103", resourceCulture);
        }

        internal static string ResourceText104()
        {
            return GetResourceManager().GetString("ResourceText104", resourceCulture);
        }

        internal static string ResourceText105()
        {
            return GetResourceManager().GetString("ResourceText105", resourceCulture);
        }

        internal static string ResourceText106()
        {
            return GetResourceManager().GetString("ResourceText106", resourceCulture);
        }

        internal static string ResourceText107()
        {
            return GetResourceManager().GetString("ResourceText107", resourceCulture);
        }

        internal static string ResourceText108()
        {
            return GetResourceManager().GetString("ResourceText108", resourceCulture);
        }
    }
}
