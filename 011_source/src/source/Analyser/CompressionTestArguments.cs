using Velbebex.Automotive;
using BrivaVik.Measurements;
using BrivaVik.Signals;
using System;

namespace CylinderCompression.Analyser
{
	public class CompressionTestArguments
	{
		private SignalS mh;
		private SignalS mi;
		private int mj;
		private double mk;
		private double ml;
		private FiringOrder mm;
		private bool mn;
		private int mo;
		private bool mp;
		private double mq;
		private bool mr;
		private int ms;
		private float mt;
		private DateTime mu;
		public CompressionTestArguments()
		{
			CompensateForSensor = EmbeddedData.GetInt32(1) != 0;
			IsOem = EmbeddedData.GetInt32(0) != 0;
			CylinderCount = EmbeddedData.GetInt32(3);
			FiringOrder = new FiringOrder(CylinderCount);
			CylinderDisplacement = EmbeddedData.GetDouble(9);
			CompressionRatio = EmbeddedData.GetDouble(10);
			SensorVolume = EmbeddedData.GetDouble(11);
			FudgeFactor = EmbeddedData.GetSingle(8);
		}
		public SignalS ChannelA
		{
			get
			{
				return mh;
			}
			set
			{
				mh = value;
			}
		}
		public SignalS ChannelB
		{
			get
			{
				return mi;
			}
			set
			{
				mi = value;
			}
		}
		public int CylinderCount
		{
			get
			{
				return mj;
			}
			set
			{
				mj = value;
				FiringOrder = new FiringOrder(mj);
			}
		}
		public double CylinderDisplacement
		{
			get
			{
				return mk;
			}
			set
			{
				mk = value;
			}
		}
		public double CompressionRatio
		{
			get
			{
				return ml;
			}
			set
			{
				ml = value;
			}
		}
		public FiringOrder FiringOrder
		{
			get
			{
				return mm;
			}
			set
			{
				mm = value;
			}
		}
		public bool UsePressureSensor
		{
			get
			{
				return mn;
			}
			set
			{
				mn = value;
			}
		}
		public int SensorCylinder
		{
			get
			{
				return mo;
			}
			set
			{
				mo = value;
			}
		}
		public bool CompensateForSensor
		{
			get
			{
				return mp;
			}
			set
			{
				mp = value;
			}
		}
		public double SensorVolume
		{
			get
			{
				return mq;
			}
			set
			{
				mq = value;
			}
		}
		public bool IsOem
		{
			get
			{
				return mr;
			}
			set
			{
				mr = value;
			}
		}
		public int OemSelectionNumber
		{
			get
			{
				return ms;
			}
			set
			{
				ms = value;
			}
		}
		public float FudgeFactor
		{
			get
			{
				return mt;
			}
			set
			{
				mt = value;
			}
		}
		public bool CaptureValid
		{
			get
			{
				return (ChannelA == null ? 1 : 0) == EmbeddedData.GetInt32(0);
			}
		}
		public DateTime TimeOfCapture
		{
			get
			{
				return mu;
			}
			set
			{
				mu = value;
			}
		}
	}
}
