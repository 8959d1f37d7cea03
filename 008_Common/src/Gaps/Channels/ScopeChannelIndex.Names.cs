namespace MelnoZa.Common
{
	public readonly partial struct ScopeChannelIndex
	{
		/// <summary>The number of scope channels (A to H).</summary>
		public static readonly ScopeChannelIndex MaxChannels = 8;

		public static readonly ScopeChannelIndex ChannelA = 0;
		public static readonly ScopeChannelIndex ChannelB = 1;
		public static readonly ScopeChannelIndex ChannelC = 2;
		public static readonly ScopeChannelIndex ChannelD = 3;
		public static readonly ScopeChannelIndex ChannelE = 4;
		public static readonly ScopeChannelIndex ChannelF = 5;
		public static readonly ScopeChannelIndex ChannelG = 6;
		public static readonly ScopeChannelIndex ChannelH = 7;
		public static readonly ScopeChannelIndex B = ChannelB;

		/// <summary>The first physical input.</summary>
		public static readonly ScopeChannelIndex Input1 = ChannelA;

		// The physical inputs of the sensor box whose virtual channels are drawn in subtle colours.
		public static readonly ScopeChannelIndex ACCEL_X = 0;
		public static readonly ScopeChannelIndex GYRO_X = 1;
		public static readonly ScopeChannelIndex MAGNETIC_FIELD_X = 2;
		public static readonly ScopeChannelIndex WIND_N = 3;
	}
}
