namespace PropshaftBalancing.Printing
{
    /// <summary>Text sizes of the printed report.</summary>
    internal static class ActiveText
    {
        /// <summary>Font size (points) of the report's titles.</summary>
        public const float ItemFontSize = 12f;
    }

    /// <summary>Layouts of the printed report.</summary>
    internal static class ActiveControl
    {
        /// <summary>A row of a caption and its value, each as wide as it needs.</summary>
        public const string DefaultMargin = "* *";
    }

    /// <summary>The system of units a report is printed in; it names the resource of the calibration summary.</summary>
    internal enum FormatType
    {
        Metric,
        Imperial
    }
}
