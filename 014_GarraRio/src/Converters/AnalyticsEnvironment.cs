/*
 * Supplies environment facts for analytics events. It reports fixed values for character set,
 * colour depth and colour format, the UI culture's two-letter language and the virtual screen
 * size, and reads the viewport size from the main window, which it finds lazily through the IoC
 * container and caches.
 */
namespace Converters;

///<inheritdoc/>
///<remarks>Presentation layer only.</remarks>
sealed class AnalyticsEnvironment:Velbebex.Interfaces.Analytics.IEnvironment {
    /// <summary>
    /// Stays null until a lookup yields a Window, so every viewport read repeats the lookup until
    /// then.
    /// </summary>
    System.Windows.Window? topLevel;

    public string CharacterSet=>"utf-16";
    ///<summary>Gets the supported version of Adobe Flash, if any.
    ///<para/>Unused, as per <see href="https://github.com/SnowplowAnalytics/iglu-central/blob/master/schemas/org.w3/Environment/jsonschema/2-0-0"/>.</summary>
    public string? FlashVersion=>default; //legacy
    ///<inheritdoc/>
    public string? IpAddress=>default; //PII
    ///<inheritdoc/>
    public bool? JavaEnabled=>default; //legacy
    ///<inheritdoc/>
    public string LanguageCode => System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
    ///<inheritdoc/>
    public uint ScreenColorDepth=>32;
    ///<inheritdoc/>
    public uint ScreenHeight=>(uint)System.Windows.SystemParameters.VirtualScreenHeight;
    ///<inheritdoc/>
    public uint ScreenWidth=>(uint)System.Windows.SystemParameters.VirtualScreenWidth;
    ///<inheritdoc/>
    public uint ViewportHeight=>(uint)(GetTopLevelWindow()?.ActualHeight??0);
    ///<inheritdoc/>
    public uint ViewportWidth=>(uint)(GetTopLevelWindow()?.ActualWidth??0);
    ///<inheritdoc/>
    public Velbebex.Interfaces.Graphing.Graph.ColourFormat ColourFormat => Velbebex.Interfaces.Graphing.Graph.ColourFormat.Bgra;

    System.Windows.Window? GetTopLevelWindow(){
        // Without a registered view locator nothing is resolved and both viewport sizes report 0.
        // The uint casts in the viewport properties drop fractions, so an ActualWidth of 1023.7
        // reports 1023.
        if(topLevel is null && Velbebex.MVVM.IoC.VelbebexIoC.Default.IsRegistered<Velbebex.MVVM.ViewLocation.IViewLocator>()) {
            var locator=Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>("MainWindow");
            topLevel=locator.MainView as System.Windows.Window;
        }
        return topLevel;
    }
}
