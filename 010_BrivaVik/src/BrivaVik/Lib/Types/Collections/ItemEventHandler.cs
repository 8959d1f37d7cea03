namespace BrivaVik;

/// <summary>
/// A method that will handle an event that declares via an ItemEventArgs that a value has changed.
/// </summary>
/// <typeparam name="T"></typeparam>
/// <param name="sender"></param>
/// <param name="args"></param>
public delegate void ItemEventHandler<T>(object sender, ItemEventArgs<T> args);
