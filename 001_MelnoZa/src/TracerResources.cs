/// <summary>Looks up application resources.</summary>
internal static class ResourceLookup
{
	/// <summary>Gets the resource for the key, or the default value when it is not available.</summary>
	public static object GetResourceOrDefault(string key, string defaultValue = null)
	{
		object value = null;

		try
		{
			value = Velbebex.Common.AppResources.GetString(key, true, false);
		}
		catch (System.ArgumentException e)
		{
			Velbebex.Common.Tracer.WriteWarning(
				Velbebex.Common.Tracing.VelbebexTraceSource.ErrorMissingResource, 
				"", 
				true, 
				false, 
				Velbebex.Common.Tracing.VelbebexTraceSource.RecordTraceEventPriority1.EventType, 
				Velbebex.Common.Tracing.VelbebexTraceSource.RecordTraceEventPriority1.TraceId, 
				12368
			);

			Velbebex.Common.Tracer.WriteExceptionAsWarning(e, true);
		}

		// defaultValue is returned both when the lookup returns null and when it throws
		// ArgumentException. Other exceptions propagate to the caller.
		return value ?? defaultValue;
	}
}
