namespace MelnoZa;

/// <summary>
/// Provides a Deterministic Hash Value of Vehicle ID.
/// </summary>
public static class VehicleIdHashCreator
{
	/// <summary>
	/// Creates a hash of the vehicle ID; XORMixes in a salt to take into account ownership of the device.
	/// </summary>
	/// <param name="vehicleId">The vehicle id.</param>
	/// <param name="sourcedFromObdDevice">if set to <c>true</c> [sourced from OBD device].</param>
	/// <returns>Returns the vehicle id hash.</returns>
	public static int CreateHash(string vehicleId, bool sourcedFromObdDevice)
	{
		return VehicleIdHashCreator.CalculateHash(vehicleId) ^ (sourcedFromObdDevice ? IntConstants.aif(215) : IntConstants.aif(214));
	}

	/// <summary>
	/// Calculates the hash.
	/// </summary>
	/// <param name="input">The input.</param>
	/// <returns>Returns the hash.</returns>
	/// <remarks>This must always return the same value given the same input regardless of running instance.</remarks>
	private static int CalculateHash(string input)
	{
		// Fixed seed and multiplier instead of string.GetHashCode, which is randomised per
		// process. Overflow wraps under the default unchecked context.
		int hash = -2128831035;
		// Null and empty input both return the seed unchanged, so they hash alike.
		if (input != null)
		{
			foreach (char ch in input)
				hash = hash * 16777619 + (int) ch;
		}
		return hash;
	}
}
