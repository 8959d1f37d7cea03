using System;

namespace BrivaVik;

/// <summary>
/// Signal changed delegate.
/// </summary>
public delegate void SignalChangedDelegate(object sender, EventArgs e);
