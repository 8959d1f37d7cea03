namespace TorleLia.BrivaVik.Core.Units;

// The names of the road speed units; Symbol is also the unit's save id.
public partial class RoadSpeedMph
{
    public const char Symbol = 'M';
    public const string Name = "mph";
    public const string NameSingular = "mph";
}

public partial class RoadSpeedKph
{
    public const char Symbol = 'K';
    public const string Name = "km/h";
    public const string NameSingular = "km/h";
}
