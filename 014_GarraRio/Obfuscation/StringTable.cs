/*
 * Holds the text constants that code and views fetch by integer id, and hands them out through one
 * lookup. The static dictionary is filled once, when the class is first used;
 * Converters.StringTable.GetString reads it, and Lookups.StringTable.GetString forwards to that
 * method, so both names share one table and one failure rule. The entries are IoC labels, file
 * dialog filter pieces, resource ids, element and property names matched against markup, XAML pack
 * URIs, a registry path and value name, format pieces and exception texts.
 */
using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    ///     The strings that the obfuscator moved out of the code, by id: IoC labels, element and resource
    ///     names that must match the XAML, pack URIs, registry keys and log texts.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Keys are arbitrary ids with no order or range: lookup is by hash, so entries may sit in
        /// any order and gaps such as 78 cost nothing. Each key may appear only once, because the
        /// collection initializer calls Add, and a duplicate would throw while the class
        /// initializes, making every later lookup fail with a TypeInitializationException. Values
        /// need not be distinct: 23769 and 23686 both give "Startup", and 21275 and 20908 both give
        /// "ViewportGridView", so editing one entry leaves the other's callers untouched.
        /// </summary>
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // Startup, ApplicationLifetime, GarraRio (IoC labels)
            { 23769, "Startup" },
            { 23686, "Startup" },
            { 23613, "ApplicationLifetime" },
            { 23544, "GarraRio" },
            // FileConverter (CLI)
            { 23862, "Conversion finished: " },
            { 23135, "Save process reported a failure." },
            { 23054, "Saved successfully." },
            { 21906, "Command Line File Conversion Tool" },
            // NativeThemeResolver
            { 24270, @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize" },
            { 24422, "AppsUseLightTheme" },
            // IoC labels (any text: they name the caller in the trace)
            { 61977, "FolderBrowserDialogAdapter" },
            { 1979, "DeepMeasureOptionsPanelView" },
            { 2164, "ChannelOptionsPanelView" },
            { 28483, "SettingsViews" },
            { 18481, "TriggerTypeOptionView" },
            { 49043, "SoftwareFilterToDisplayString" },
            { 21275, "ViewportGridView" },
            { 20908, "ViewportGridView" },
            { 20931, "MainViewportGridView" },
            { 2788, "OptionsPanelView" },
            { 77, "RulersOptionsPanelView" },
            { 1621, "ReferenceWaveformOptionsPanelView" },
            { 48787, "ActionCallbacksView" },
            { 59362, "PrintOutView" },
            { 58024, "ColorSelectControl" },
            { 7921, "SerialDecodingLookupView" },
            { 8576, "InsertableItemDisplayTextConverter" },
            { 40750, "TextWrappingMultiStateControl" },
            { 40781, "EngineeringSlider" },
            { 57834, "TableBackend" },
            { 53415, "BoolToResultConverter" },
            { 21013, "ViewportGridSplitterView" },
            { 29713, "ResourceSoundPlayer" },
            { 31410, "FileSoundPlayer" },
            { 40338, "UpDownGroup" },
            { 1429, "MoreToolsOptionsPanelView" },
            { 27799, "SignalGeneratorEnabledView" },
            // Answers
            { 31882, "Yes" },
            { 32044, "No" },
            { 52428, "Collapsed" },
            { 56093, "Icon.ReadWrite" },
            { 56252, "Icon.ReadOnly" },
            { 40877, "" },
            { 52471, "Visible" },
            // File dialog filters: "<description> (*.ext)|*.ext"
            { 62136, "Select Folder" },
            { 60489, "FileType_" },
            { 60780, "*" },
            { 60771, " (" },
            { 60777, ")|" },
            // Resource ids of titles and labels (keys of the strings table)
            { 1692, "OptionsPanel.DeepMeasure.Title" },
            { 1457, "OptionsPanel.Channel.Title" },
            { 1590, "OptionsPanel.Rulers.Title" },
            { 1153, "OptionsPanel.ReferenceWaveforms.Title" },
            { 1241, "OptionsPanel.MoreTools.Title" },
            { 29286, "SignalGenerator.Enabled" },
            { 12852, "MoreTools.AutoSetup" },
            { 13994, "MoreTools.About" },
            { 13529, "MoreTools.WaveformLibrary" },
            { 15333, "MoreTools.Viewports" },
            { 13671, "MoreTools.WaveformManager" },
            { 15836, "MoreTools.MathChannels" },
            { 16047, "MoreTools.GuidedTests" },
            { 879, "MoreTools.Instruments" },
            { 15365, "MoreTools.Masks" },
            { 295, "MoreTools.Help" },
            { 862, "MoreTools.DefaultSetup" },
            { 15530, "MoreTools.FullscreenMode" },
            { 39991, "CrashGenerator.MainThread" },
            { 40057, "CrashGenerator.BackgroundThread" },
            { 40141, "Icon.CrashGenerator" },
            { 39954, "Icon.CrashGenerator" },
            { 20782, "ViewportMember.ThumbnailViewer" },
            { 20798, "ViewportMember.Notes" },
            { 20946, "ViewportMember.VelbebexAi" },
            { 20842, "ViewportMember.ConnectDetect" },
            { 20653, "ViewportMember.ChannelLabels" },
            { 20856, "ViewportMember.Awg" },
            { 20821, "ViewportMember.Measurements" },
            { 52725, "ProbeMatch.Matching" },
            { 54096, "Icon.Pinned" },
            { 54113, "Icon.Unpinned" },
            { 52263, "Icon.Pinned" },
            { 54172, "Icon.Unpinned" },
            { 54215, "Icon.Minimized" },
            { 54022, "Icon.Maximized" },
            { 20319, "OEMGLOBALREPORT" },
            // Names that must match the code (property, parameter and event names)
            { 18762, "IsOptionsVisible" },
            { 58736, "x" },
            { 53254, "x" },
            { 58725, "ImageResourceId" },
            { 58870, "IsApplicable" },
            { 21345, "SplitterMoved" },
            // Text
            { 57201, "…" },
            { 58188, "More information" },
            { 58268, "" },
            { 51760, "-" },
            { 51844, "0" },
            { 52055, "0.0" },
            { 52153, " RPM" },
            { 50893, "\t" },
            { 50974, "    " },
            { 30143, "fmt " },
            { 30555, "data" },
            // Exception and log messages
            { 54979, "The window call failed" },
            { 53460, "Expected boolean values" },
            { 53288, "Expected a button state" },
            { 54001, "This converter only passes values through" },
            { 53455, "Expected a boolean result" },
            { 28877, "The sound resource has no WAV chunk of that name" },
            { 52042, "OnCurrentXChanged: " },
            { 52167, " cannot take " },
            { 52121, "OnCurrentYChanged: " },
            { 50195, " cannot take " },
            // Views that load their markup from a pack URI (decompiled designer code)
            { 18653, "/GarraRio.Wpf;component/src/velbebex_sdk_apps/eobd-plugin/garrario/wpf/vehicledetails/vehicledetailspropertiesview.xaml" },
            { 19270, "/GarraRio.Wpf;component/src/velbebex_sdk_apps/eobd-plugin/garrario/wpf/vehicledetails/vehicledetailsview.xaml" },
            { 19979, "/GarraRio.Wpf;component/src/velbebex_sdk_apps/eobd-plugin/garrario/wpf/vehicledetails/totalpowerview.xaml" },
            { 20179, "/GarraRio.Wpf;component/src/velbebex_sdk_apps/eobd-plugin/garrario/wpf/vehicledetails/vehicletypedetailsview.xaml" },
            { 27906, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratortyphoonfilterenabledview.xaml" },
            { 28018, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratoramplitudeview.xaml" },
            { 28164, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratorbasictabview.xaml" },
            { 28854, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/sweeptab/signalgeneratorsweeptypeview.xaml" },
            { 28867, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratorfrequencyview.xaml" },
            { 29845, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratoroffsetview.xaml" },
            { 29979, "/GarraRio.Wpf;component/src/garrario/wpf/signalgenerator/optionspanel/basictab/signalgeneratorenabledview.xaml" },
            { 50676, "/GarraRio.Wpf;component/src/velbebex.garrario/triggertimecontrolview.xaml" },
            { 50695, "/GarraRio.Wpf;component/src/velbebex.garrario/triggertimemeasurementview.xaml" },
            // Element names that the views' markup gives (found by name at run time)
            { 2237, "FixedOptionsPanel" },
            { 2367, "ChannelOptionsTabItemBorder" },
            { 2809, "FixedManageProbesView" },
            { 2887, "ChannelOptionsDockPanel" },
            { 2951, "FixedManageProbesViewPresenter" },
            { 3051, "FixedChannelTabMinimizeViewContent" },
            { 51471, "StatisticsPanel" },
            // Resource keys and binding paths of the multi-state buttons (the Fonts definitions resource)
            { 40451, "MultiStateButtonStyle" },
            { 40685, "Fonts" },
            { 40629, "Medium" },
            { 40591, "Small" },
            { 40689, "ActualWidth" },
            { 40626, "ActualHeight" },
            { 40646, "SelectedItem" },
            { 40753, "{0}" },
            // Property names and labels
            { 1071, "CurrentOption" },
            { 19042, "VehicleDetailsView" },
            { 20258, "Validation" },
            // Software filters of the probes (filter, resource id of its text)
            { 48870, "LowPass" },
            { 48831, "Probes.SoftwareFilter.LowPass" },
            { 48795, "HighPass" },
            { 48912, "Probes.SoftwareFilter.HighPass" },
        };

        /// <summary>
        /// Returns the text stored under id: GetString(77) gives "RulersOptionsPanelView" and
        /// GetString(24422) gives "AppsUseLightTheme". The dictionary is written only by its
        /// initializer, so every call for an id returns the same stored string, including calls
        /// from different threads. Texts such as element names, property names and pack URIs are
        /// compared at run time with markup and code, so their exact spelling must stay in step
        /// with those places when either side changes.
        /// </summary>
        public static string GetString(int id)
        {
            // A missing id gets no null or empty fallback. It throws a KeyNotFoundException naming
            // the id, so GetString(78) fails with "StringTable has no string 78". A new id must
            // therefore be added here together with the code that reads it, or that code fails at
            // the lookup. TryGetValue needs one hash lookup whether the id is found or not.
            return Strings.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"StringTable has no string {id}");
        }
    }
}

namespace Lookups
{
    /// <summary>The same table under the name some views use.</summary>
    internal static class StringTable
    {
        /// <summary>
        /// Forwards to Converters.StringTable.GetString, so both classes read one dictionary. An id
        /// gives the same text under either name, and an unknown id throws the same
        /// KeyNotFoundException, whose message names StringTable whichever class was called. New
        /// entries go only into the Converters table.
        /// </summary>
        public static string GetString(int id) => Converters.StringTable.GetString(id);
    }
}
