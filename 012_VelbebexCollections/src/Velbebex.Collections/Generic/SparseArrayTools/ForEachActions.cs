namespace Velbebex.Collections.Generic.SparseArrayTools;

/// <summary>
/// Called for each sparse value with its index; set <paramref name="breakEarly"/> to stop the enumeration.
/// </summary>
public delegate void ForEachActionWithIndexAndOptionToBreak<T>(int index, T value, ref bool breakEarly);

/// <summary>
/// Called for each sparse value; set <paramref name="breakEarly"/> to stop the enumeration.
/// </summary>
public delegate void ForEachActionWithOptionToBreak<T>(T value, ref bool breakEarly);
