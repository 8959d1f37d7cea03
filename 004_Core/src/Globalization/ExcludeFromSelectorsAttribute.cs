using System;

namespace QuavoRix.Globalization;

/// <summary>
/// Specifies that a member should be ignored when listing and localizing values when using methods such as
/// <see cref="GlobalizationHelper.GetEnumLocalizationConverter"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false)]
public sealed class ExcludeFromSelectorsAttribute : Attribute;
