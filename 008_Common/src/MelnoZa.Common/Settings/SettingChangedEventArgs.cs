#nullable enable

using QuavoRix.EventTypes;

namespace MelnoZa.Common.Settings;

/// <summary>
/// Provides data for a <em>setting changed</em> event.<br/>
/// An event arguments <see cref="Empty"/> is also provided as convenient when
/// no arguments are required for the event handler.<br/>
/// Derived types can extend this class to provide for more detail information.
/// </summary>
/// <threadsafety static="true" instance="false"/>
public class SettingChangedEventArgs(object? previousValue, object? newValue, string? settingName)
  : ValueChangedEventArgs<object?>(previousValue, newValue)
{
  /// <summary>Contained <b>empty</b> value of eventargs</summary>
  private static readonly SettingChangedEventArgs _empty = new (null, null, null);

  /// <summary>
  /// Read only <b>'empty'</b> event argument instance.<br/>
  /// There is no need to update the property <b>'SettingName'</b>, it does not exist for this empty instance.
  /// </summary>
  public static SettingChangedEventArgs Empty { get { return _empty; } }

  /// <summary>Setting name after changing occurs</summary>
  public string? SettingName { get => settingName; }
}

/// <summary>
/// Provides data for a <em>setting changing</em> event.<br/>
/// An event arguments <see cref="SettingChangedEventArgs.Empty"/> is also provided as convenient when
/// no arguments are required for the event handler.<br/>
/// Derived types can extend this class to provide for more detail information.
/// </summary>
/// <threadsafety static="true" instance="false"/>
public class SettingChangingEventArgs(object? previousValue, object? newValue, string? settingName)
  : ValueChangingEventArgs<object?>(previousValue, newValue)
{
  /// <summary>Setting name before bacoming changed occurs</summary>
  public string? SettingName => settingName;
}
