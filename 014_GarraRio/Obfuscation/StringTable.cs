using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    ///     The strings that the obfuscator moved out of the code, by id: IoC labels, element and resource
    ///     names that must match the XAML, pack URIs, registry keys and log texts.
    /// </summary>
    internal static class StringTable
    {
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
        };

        public static string GetString(int id)
        {
            return Strings.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"StringTable has no string {id}");
        }
    }
}

namespace Lookups
{
    /// <summary>The same table under the name some views use.</summary>
    internal static class StringTable
    {
        public static string GetString(int id) => Converters.StringTable.GetString(id);
    }
}
