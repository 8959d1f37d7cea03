/*
 * Defines the data behind a balancing menu and its vector display. BalancingCategory is an
 * XML-serializable tree where each node holds a description, image bytes, warning text, child
 * categories and balance configurations. BalancingVector pairs a measured vector with a caption
 * and drawing color chosen from its type.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using PropshaftBalancing.Properties;
using Velbebex.Automotive.DSP;

// ReSharper disable once CheckNamespace
namespace PropshaftBalancing;

/// <summary>
/// XmlInclude lets XmlSerializer write and read AdvancedCategory instances wherever a
/// BalancingCategory is declared, including inside SubCategories.
/// </summary>
[XmlInclude(typeof(AdvancedCategory))]
public record BalancingCategory : IHasDescription
{
    public required string Description { get; init; }

    /// <summary>
    /// Image data is kept as raw bytes so XmlSerializer can store it as base64 text along with the
    /// rest of the record.
    /// </summary>
    public required byte[] ImageBytes { get; init; }

    public required List<BalancingCategory> SubCategories { get; init; }

    public required List<Config.BaseBalanceConfig> BalanceConfigs { get; init; }

    public required string WarningText { get; init; }
}

public class BalancingVector
{
    /// <summary>
    /// Caption and Color are set once here from the type. The two trial cases use fixed English
    /// captions rather than resource strings.
    /// </summary>
    public BalancingVector(BalancingVectorType type, Vector vector, bool fixedSize, string? imbalanceDescription = null)
    {
        Vector = vector;
        ImbalanceDescription = imbalanceDescription;
        FixedSize = fixedSize;

        switch (type)
        {
            case BalancingVectorType.Realtime:
                Caption = Resources.RealtimeVectorBoxCaption;
                Color = Color.Black;
                break;

            case BalancingVectorType.OriginalImbalance:
                Caption = Resources.OriginalImbalanceBoxCaption;
                Color = Color.Red;
                break;

            case BalancingVectorType.IdealCalibrationWeight:
                Caption = Resources.IdealCalibrateWeightBoxCaption;
                Color = Color.Blue;
                break;

            case BalancingVectorType.FinalImbalance:
                Caption = Resources.FinalImbalanceBoxCaption;
                Color = Color.White;
                break;

            case BalancingVectorType.FreeRun:
                Caption = Resources.FreeRunVectorBoxCaption;
                Color = Color.Green;
                break;

            case BalancingVectorType.TrialVector:
                Caption = "Trial Weight Only" ;
                Color = Color.Goldenrod;
                break;

            case BalancingVectorType.TrialVectorPlusBaseline:
                Caption = "Trial Weight + Cal Weight" ;
                Color = Color.Pink;
                break;

            // Unlisted types get an empty caption, and Color keeps its default value, Color.Empty.
            default:
                Caption = string.Empty;
                break;
        }
    }

    public string Caption { get; }

    public Color Color { get; }

    public Vector Vector { get; }

    public string? ImbalanceDescription { get; }

    public bool FixedSize { get; }
}
