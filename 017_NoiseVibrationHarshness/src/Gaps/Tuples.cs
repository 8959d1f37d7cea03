namespace NoiseVibrationHarshness;

/// <summary>
/// Two values kept together, equal when both values are equal.
/// </summary>
public sealed record Twin<TFirst, TSecond>(TFirst First, TSecond Second)
{
    public TFirst GetFirst() => First;

    public TSecond GetSecond() => Second;
}

/// <summary>
/// Two values kept together, equal when both values are equal.
/// </summary>
public sealed record Couple<TFirst, TSecond>(TFirst First, TSecond Second)
{
    public TFirst GetFirst() => First;

    public TSecond GetSecond() => Second;
}

/// <summary>
/// Two values kept together, equal when both values are equal.
/// </summary>
public sealed record Duet<TFirst, TSecond>(TFirst First, TSecond Second)
{
    public TFirst GetFirst() => First;

    public TSecond GetSecond() => Second;
}

/// <summary>
/// Four values kept together, equal when all four values are equal.
/// </summary>
public sealed record Quadruple<TFirst, TSecond, TThird, TFourth>(TFirst First, TSecond Second, TThird Third, TFourth Fourth);
