using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace CylinderCompression.Analyser
{
	public class CompressionTestResult
	{
		private readonly CompressionTestArguments mv;
		private SignalS mw;
		private SignalS mx;
		private SignalF my;
		private SignalF mz;
		private SignalF na;
		private SignalF nb;
		private SignalF nc;
		private SignalF nd;
		private SignalF ne;
		private double[] nh;
		private double ni;
		private TurningPoint[] nj;
		private double nk;
		private int nl;
		private int nm;
		private RangeD nf = RangeD.NaN;
		private RangeD ng = RangeD.NaN;
		private CylinderResult[] nn;
		private double[] no;
		private double[] np;
		private bool nq;
		private int nr;
		internal CompressionTestResult(CompressionTestArguments arguments)
		{
			mv = arguments;
			PressureEventIndex = -1;
		}
		public CompressionTestArguments Arguments
		{
			get
			{
				return mv;
			}
		}
		public SignalS ChannelA
		{
			get
			{
				return mw;
			}
			set
			{
				mw = value;
			}
		}
		public SignalS ChannelB
		{
			get
			{
				return mx;
			}
			set
			{
				mx = value;
			}
		}
		public SignalF FilteredSignal
		{
			get
			{
				return my;
			}
			set
			{
				my = value;
			}
		}
		public SignalF SlightlyLessFiltered
		{
			get
			{
				return mz;
			}
			set
			{
				mz = value;
			}
		}
		public SignalF TruncatedSignal
		{
			get
			{
				return na;
			}
			set
			{
				na = value;
			}
		}
		public SignalF SlowBatteryDrop
		{
			get
			{
				return nb;
			}
			set
			{
				nb = value;
			}
		}
		public SignalF SlowDVdt
		{
			get
			{
				return nc;
			}
			set
			{
				nc = value;
			}
		}
		public SignalF CompressionSignal
		{
			get
			{
				return nd;
			}
			set
			{
				nd = value;
			}
		}
		public SignalF PressureSignal
		{
			get
			{
				return ne;
			}
			set
			{
				ne = value;
			}
		}
		public RangeD CrankingRange
		{
			get
			{
				return nf;
			}
			set
			{
				nf = value;
			}
		}
		public RangeD ValidEventsRange
		{
			get
			{
				return ng;
			}
			set
			{
				ng = value;
			}
		}
		public double[] Times
		{
			get
			{
				return nh;
			}
			set
			{
				nh = value;
			}
		}
		public double AverageCylinderTime
		{
			get
			{
				return ni;
			}
			set
			{
				ni = value;
			}
		}
		public TurningPoint[] TurningPoints
		{
			get
			{
				return nj;
			}
			set
			{
				nj = value;
			}
		}
		public double Rpm
		{
			get
			{
				return nk;
			}
			set
			{
				nk = value;
			}
		}
		public int CycleCount
		{
			get
			{
				return nl;
			}
			set
			{
				nl = value;
			}
		}
		public int PressureEventIndex
		{
			get
			{
				return nm;
			}
			set
			{
				nm = value;
			}
		}
		public CylinderResult[] Cylinder
		{
			get
			{
				return nn;
			}
			set
			{
				nn = value;
			}
		}
		public double[] RelativeCylinderValues
		{
			get
			{
				return no;
			}
			set
			{
				no = value;
			}
		}
		public double[] AbsoluteCylinderValues
		{
			get
			{
				return np;
			}
			set
			{
				np = value;
			}
		}
		public bool Passed
		{
			get
			{
				return nq;
			}
			set
			{
				nq = value;
			}
		}
		public int IndicatedCylinderCount
		{
			get
			{
				return nr;
			}
			set
			{
				nr = value;
			}
		}
	}

}
