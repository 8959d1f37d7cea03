/*
 * Produces the two captions of a result: its list view title and its tooltip header.
 */
namespace NoiseVibrationHarshness.AnalyserUnit;

public interface IResultsNameCreator
{
    string CreateListViewTitle();

    string CreateTooltipHeader();
}
