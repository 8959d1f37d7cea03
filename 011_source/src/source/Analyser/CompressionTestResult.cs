/*
 * Collects what one compression test produces: the arguments it was built from, raw channels,
 * derived signals, timing and speed figures, per-cylinder results and a pass flag. The constructor
 * is internal, so only this assembly creates instances. The arguments reference is fixed from
 * construction on. Every other member is a plain settable property, and nothing here checks that
 * the arrays agree in length with each other or with the arguments.
 */
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace CylinderCompression.Analyser
{
	public class CompressionTestResult
	{
		/// <summary>
		/// Readonly and set only in the constructor, so a result stays tied to the arguments it was
		/// created for.
		/// </summary>
		private readonly CompressionTestArguments arguments;
		/// <summary>
		/// These are separate from Arguments.ChannelA and ChannelB. Assigning here leaves the
		/// arguments' channels, and so their CaptureValid, unchanged.
		/// </summary>
		private SignalS channelA;
		private SignalS channelB;
		private SignalF filteredSignal;
		private SignalF slightlyLessFiltered;
		private SignalF truncatedSignal;
		private SignalF slowBatteryDrop;
		private SignalF slowDVdt;
		private SignalF compressionSignal;
		private SignalF pressureSignal;
		private double[] times;
		private double averageCylinderTime;
		private TurningPoint[] turningPoints;
		private double rpm;
		private int cycleCount;
		private int pressureEventIndex;
		/// <summary>
		/// Both ranges start as RangeD.NaN rather than the struct default, so a range that was
		/// never assigned reads as NaN, not as a zero range.
		/// </summary>
		private RangeD crankingRange = RangeD.NaN;
		private RangeD validEventsRange = RangeD.NaN;
		/// <summary>
		/// The cylinder, relative and absolute arrays start null, and readers must allow for that
		/// until they are assigned.
		/// </summary>
		private CylinderResult[] cylinder;
		private double[] relativeCylinderValues;
		private double[] absoluteCylinderValues;
		private bool passed;
		/// <summary>
		/// This is independent of Arguments.CylinderCount; nothing here links or compares the two.
		/// </summary>
		private int indicatedCylinderCount;
		internal CompressionTestResult(CompressionTestArguments arguments)
		{
			this.arguments = arguments;
			// -1 separates an index that was never assigned from a real index 0, which the field
			// default would otherwise give.
			PressureEventIndex = -1;
		}
		public CompressionTestArguments Arguments
		{
			get
			{
				return arguments;
			}
		}
		public SignalS ChannelA
		{
			get
			{
				return channelA;
			}
			set
			{
				channelA = value;
			}
		}
		public SignalS ChannelB
		{
			get
			{
				return channelB;
			}
			set
			{
				channelB = value;
			}
		}
		public SignalF FilteredSignal
		{
			get
			{
				return filteredSignal;
			}
			set
			{
				filteredSignal = value;
			}
		}
		public SignalF SlightlyLessFiltered
		{
			get
			{
				return slightlyLessFiltered;
			}
			set
			{
				slightlyLessFiltered = value;
			}
		}
		public SignalF TruncatedSignal
		{
			get
			{
				return truncatedSignal;
			}
			set
			{
				truncatedSignal = value;
			}
		}
		public SignalF SlowBatteryDrop
		{
			get
			{
				return slowBatteryDrop;
			}
			set
			{
				slowBatteryDrop = value;
			}
		}
		public SignalF SlowDVdt
		{
			get
			{
				return slowDVdt;
			}
			set
			{
				slowDVdt = value;
			}
		}
		public SignalF CompressionSignal
		{
			get
			{
				return compressionSignal;
			}
			set
			{
				compressionSignal = value;
			}
		}
		public SignalF PressureSignal
		{
			get
			{
				return pressureSignal;
			}
			set
			{
				pressureSignal = value;
			}
		}
		public RangeD CrankingRange
		{
			get
			{
				return crankingRange;
			}
			set
			{
				crankingRange = value;
			}
		}
		public RangeD ValidEventsRange
		{
			get
			{
				return validEventsRange;
			}
			set
			{
				validEventsRange = value;
			}
		}
		public double[] Times
		{
			get
			{
				return times;
			}
			set
			{
				times = value;
			}
		}
		public double AverageCylinderTime
		{
			get
			{
				return averageCylinderTime;
			}
			set
			{
				averageCylinderTime = value;
			}
		}
		public TurningPoint[] TurningPoints
		{
			get
			{
				return turningPoints;
			}
			set
			{
				turningPoints = value;
			}
		}
		public double Rpm
		{
			get
			{
				return rpm;
			}
			set
			{
				rpm = value;
			}
		}
		public int CycleCount
		{
			get
			{
				return cycleCount;
			}
			set
			{
				cycleCount = value;
			}
		}
		public int PressureEventIndex
		{
			get
			{
				return pressureEventIndex;
			}
			set
			{
				pressureEventIndex = value;
			}
		}
		public CylinderResult[] Cylinder
		{
			get
			{
				return cylinder;
			}
			set
			{
				cylinder = value;
			}
		}
		public double[] RelativeCylinderValues
		{
			get
			{
				return relativeCylinderValues;
			}
			set
			{
				relativeCylinderValues = value;
			}
		}
		public double[] AbsoluteCylinderValues
		{
			get
			{
				return absoluteCylinderValues;
			}
			set
			{
				absoluteCylinderValues = value;
			}
		}
		public bool Passed
		{
			get
			{
				return passed;
			}
			set
			{
				passed = value;
			}
		}
		public int IndicatedCylinderCount
		{
			get
			{
				return indicatedCylinderCount;
			}
			set
			{
				indicatedCylinderCount = value;
			}
		}
	}

}
