/*
 * Provides localized texts for the program through one lazily created ResourceManager bound to the
 * CylinderCompression.Resources resources of this assembly. Each numbered getter works out its
 * resource key at call time, all but one through ResourceStrings.Lookup, then asks the shared
 * manager for that key in the culture held in resourceCulture. SetResourceCulture changes that
 * culture for every later call, and a null culture leaves the choice to the current UI culture.
 * Nothing here stores the texts, so each call repeats the key lookup and the manager query.
 */
namespace CylinderCompression.Properties
{
    /// <summary>
    /// All members apart from the constructor are static, so no instance is needed to read a text.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class Resources
    {
        /// <summary>
        /// Null until the first GetResourceManager call. That call creates the manager, and it is
        /// kept for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null until SetResourceCulture is called. While it is null, ResourceManager.GetString
        /// uses the current UI culture of the calling thread.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        
        /// <summary>
        /// Every text getter goes through here. Creating the manager loads no resources, so a
        /// missing resource set only shows up as an exception from the first GetString call.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]        
        internal static global::System.Resources.ResourceManager GetResourceManager()
        {
            // The manager is built once and reused; later culture changes travel as the GetString
            // argument, not through a new manager.
            if ((resourceMan == null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CylinderCompression.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }

        /// <summary>
        /// Returns null unless a culture was set.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]        
        internal static global::System.Globalization.CultureInfo GetResourceCulture()
        {
            return resourceCulture;
        }

        /// <summary>
        /// The new culture applies to every getter called afterwards, and texts already returned
        /// keep the language they were read in. Passing null restores the current UI culture.
        /// </summary>
        internal static void SetResourceCulture(global::System.Globalization.CultureInfo value)
        {
            resourceCulture = value;
        }

        /// <summary>
        /// Each getter has this shape. The key comes from ResourceStrings.Lookup on every call.
        /// GetString then searches the chosen culture and its parents down to the neutral
        /// resources, returning null if none of them holds the key.
        /// </summary>
        internal static string GetResourceText01()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19370), resourceCulture);
        }

        /// <summary>
        /// Keys are matched case-sensitively, so the looked-up string must equal the resource name
        /// exactly.
        /// </summary>
        internal static string GetResourceText02()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19343), resourceCulture);
        }

        /// <summary>
        /// If Lookup yields null, GetString throws ArgumentNullException instead of returning null.
        /// </summary>
        internal static string GetResourceText03()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19349), resourceCulture);
        }

        internal static string GetResourceText04()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19425), resourceCulture);
        }

        internal static string GetResourceText05()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19400), resourceCulture);
        }

        internal static string GetResourceText06()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(19418), resourceCulture);
        }

        internal static string GetResourceText07()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17449), resourceCulture);
        }

        internal static string GetResourceText08()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17461), resourceCulture);
        }

        internal static string GetResourceText09()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17434), resourceCulture);
        }

        internal static string GetResourceText10()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17508), resourceCulture);
        }

        internal static string GetResourceText11()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17522), resourceCulture);
        }

        internal static string GetResourceText12()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17501), resourceCulture);
        }

        internal static string GetResourceText13()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17577), resourceCulture);
        }

        /// <summary>
        /// Texts come back as stored; any format placeholders in them are filled in by the caller,
        /// not here.
        /// </summary>
        internal static string GetResourceText14()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17585), resourceCulture);
        }

        internal static string GetResourceText15()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17565), resourceCulture);
        }

        internal static string GetResourceText16()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17634), resourceCulture);
        }

        internal static string GetResourceText17()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17650), resourceCulture);
        }

        internal static string GetResourceText18()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17603), resourceCulture);
        }

        internal static string GetResourceText19()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17617), resourceCulture);
        }

        internal static string GetResourceText20()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17724), resourceCulture);
        }

        internal static string GetResourceText21()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17676), resourceCulture);
        }

        internal static string GetResourceText22()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17695), resourceCulture);
        }

        internal static string GetResourceText23()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17681), resourceCulture);
        }

        internal static string GetResourceText24()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17786), resourceCulture);
        }

        internal static string GetResourceText25()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17741), resourceCulture);
        }

        internal static string GetResourceText26()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17749), resourceCulture);
        }

        /// <summary>
        /// Callers refer to a text only by getter number. To change what this getter returns, edit
        /// its key passed to Lookup or the resource entry itself.
        /// </summary>
        internal static string GetResourceText27()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17831), resourceCulture);
        }

        internal static string GetResourceText28()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17848), resourceCulture);
        }

        internal static string GetResourceText29()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17805), resourceCulture);
        }

        internal static string GetResourceText30()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17793), resourceCulture);
        }

        internal static string GetResourceText31()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17809), resourceCulture);
        }

        internal static string GetResourceText32()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17917), resourceCulture);
        }

        internal static string GetResourceText33()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17858), resourceCulture);
        }

        internal static string GetResourceText34()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17932), resourceCulture);
        }

        internal static string GetResourceText35()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18045), resourceCulture);
        }

        internal static string GetResourceText36()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18081), resourceCulture);
        }

        internal static string GetResourceText37()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18079), resourceCulture);
        }

        internal static string GetResourceText38()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18149), resourceCulture);
        }

        internal static string GetResourceText39()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18139), resourceCulture);
        }

        /// <summary>
        /// The manager finds translations in satellite assemblies next to this one, so a translated
        /// text appears only where a matching satellite exists; otherwise the neutral text is
        /// returned.
        /// </summary>
        internal static string GetResourceText40()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18232), resourceCulture);
        }

        internal static string GetResourceText41()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18205), resourceCulture);
        }

        internal static string GetResourceText42()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18281), resourceCulture);
        }

        internal static string GetResourceText43()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18350), resourceCulture);
        }

        internal static string GetResourceText44()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18313), resourceCulture);
        }

        internal static string GetResourceText45()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18403), resourceCulture);
        }

        internal static string GetResourceText46()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(18399), resourceCulture);
        }

        internal static string GetResourceText47()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16446), resourceCulture);
        }

        /// <summary>
        /// Takes its key as a literal resource name instead of going through
        /// ResourceStrings.Lookup, so renaming that resource entry means changing the string here.
        /// </summary>
        internal static string GetResourceText48()
        {
            return GetResourceManager().GetString("FileNotPressureSensorFormat", resourceCulture);
        }

        /// <summary>
        /// FileLoader uses this as a format string with Application.ProductName as its single
        /// argument. That happens when a file names a pressure-sensor cylinder while selecting one
        /// is not allowed. A null result there would make String.Format throw
        /// ArgumentNullException.
        /// </summary>
        internal static string GetResourceText49()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16487), resourceCulture);
        }

        internal static string GetResourceText50()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16476), resourceCulture);
        }

        internal static string GetResourceText51()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16550), resourceCulture);
        }

        internal static string GetResourceText52()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16526), resourceCulture);
        }

        internal static string GetResourceText53()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16530), resourceCulture);
        }

        /// <summary>
        /// GetResourceManager runs before Lookup on each call, because the receiver is evaluated
        /// before the arguments. Whichever getter is called first therefore creates the shared
        /// manager.
        /// </summary>
        internal static string GetResourceText54()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16632), resourceCulture);
        }

        internal static string GetResourceText55()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16592), resourceCulture);
        }

        internal static string GetResourceText56()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16690), resourceCulture);
        }

        internal static string GetResourceText57()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16670), resourceCulture);
        }

        internal static string GetResourceText58()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16741), resourceCulture);
        }

        internal static string GetResourceText59()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16712), resourceCulture);
        }

        internal static string GetResourceText60()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16814), resourceCulture);
        }

        internal static string GetResourceText61()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16820), resourceCulture);
        }

        internal static string GetResourceText62()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16794), resourceCulture);
        }

        internal static string GetResourceText63()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16864), resourceCulture);
        }

        internal static string GetResourceText64()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16838), resourceCulture);
        }

        internal static string GetResourceText65()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16942), resourceCulture);
        }

        /// <summary>
        /// Nothing here trims or alters the text, so whitespace and line breaks in the resource
        /// reach the caller unchanged.
        /// </summary>
        internal static string GetResourceText66()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16948), resourceCulture);
        }

        internal static string GetResourceText67()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16905), resourceCulture);
        }

        internal static string GetResourceText68()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16922), resourceCulture);
        }

        internal static string GetResourceText69()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16995), resourceCulture);
        }

        internal static string GetResourceText70()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16969), resourceCulture);
        }

        internal static string GetResourceText71()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(16986), resourceCulture);
        }

        internal static string GetResourceText72()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17063), resourceCulture);
        }

        internal static string GetResourceText73()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17039), resourceCulture);
        }

        internal static string GetResourceText74()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17055), resourceCulture);
        }

        internal static string GetResourceText75()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17123), resourceCulture);
        }

        /// <summary>
        /// If the requested culture and all its parents lack a resource set, GetString throws
        /// MissingManifestResourceException instead of returning null.
        /// </summary>
        internal static string GetResourceText76()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17093), resourceCulture);
        }

        internal static string GetResourceText77()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17104), resourceCulture);
        }

        internal static string GetResourceText78()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17212), resourceCulture);
        }

        internal static string GetResourceText79()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17153), resourceCulture);
        }

        /// <summary>
        /// FileLoader.Load passes this as the first argument of its wrong-header message. As a
        /// format argument, a null result would print as empty text rather than throw.
        /// </summary>
        internal static string GetResourceText80()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17250), resourceCulture);
        }

        internal static string GetResourceText81()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17227), resourceCulture);
        }

        internal static string GetResourceText82()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17238), resourceCulture);
        }

        internal static string GetResourceText83()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17339), resourceCulture);
        }

        internal static string GetResourceText84()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17291), resourceCulture);
        }

        internal static string GetResourceText85()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17300), resourceCulture);
        }

        internal static string GetResourceText86()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17379), resourceCulture);
        }

        /// <summary>
        /// FileLoader.Load passes this as the first argument of its unsupported-version message,
        /// ahead of both header integers.
        /// </summary>
        internal static string GetResourceText87()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17393), resourceCulture);
        }

        /// <summary>
        /// FileLoader.Load places this after the expected header string in its wrong-header
        /// message.
        /// </summary>
        internal static string GetResourceText88()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(17369), resourceCulture);
        }

        /// <summary>
        /// FileLoader.Load passes this as the last argument of its unsupported-version message.
        /// </summary>
        internal static string GetResourceText89()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23584), resourceCulture);
        }

        internal static string GetResourceText90()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23559), resourceCulture);
        }

        internal static string GetResourceText91()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23575), resourceCulture);
        }

        /// <summary>
        /// With a culture set through SetResourceCulture, this search ignores the thread's UI
        /// culture and follows only the fallback chain of the set culture.
        /// </summary>
        internal static string GetResourceText92()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23672), resourceCulture);
        }

        internal static string GetResourceText93()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23624), resourceCulture);
        }

        internal static string GetResourceText94()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23719), resourceCulture);
        }

        internal static string GetResourceText95()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23690), resourceCulture);
        }

        internal static string GetResourceText96()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23696), resourceCulture);
        }

        internal static string GetResourceText97()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23804), resourceCulture);
        }

        /// <summary>
        /// As with every getter here, each call repeats the lookup. A caller that needs the same
        /// text many times can keep the returned string.
        /// </summary>
        internal static string GetResourceText98()
        {
            return GetResourceManager().GetString(ResourceStrings.Lookup(23821), resourceCulture);
        }
    }
}
