/*
 * Holds the inputs for a cylinder compression test: two sample channels, engine geometry, firing
 * order and pressure-sensor settings. The constructor fills engine and sensor defaults from the
 * EmbeddedData tables. Every assignment to CylinderCount replaces FiringOrder with a new one sized
 * to that count. CaptureValid stores nothing of its own; it compares ChannelA against an embedded
 * integer.
 */
using Velbebex.Automotive;
using BrivaVik.Measurements;
using BrivaVik.Signals;
using System;

namespace CylinderCompression.Analyser
{
	public class CompressionTestArguments
	{
		private SignalS channelA;
		private SignalS channelB;
		private int cylinderCount;
		private double cylinderDisplacement;
		private double compressionRatio;
		private FiringOrder firingOrder;
		private bool usePressureSensor;
		private int sensorCylinder;
		private bool compensateForSensor;
		private double sensorVolume;
		private bool isOem;
		private int oemSelectionNumber;
		private float fudgeFactor;
		private DateTime timeOfCapture;
		public CompressionTestArguments()
		{
			CompensateForSensor = EmbeddedData.GetInt32(1) != 0;
			IsOem = EmbeddedData.GetInt32(0) != 0;
			CylinderCount = EmbeddedData.GetInt32(3);
			// CylinderCount's setter has already built a FiringOrder for this count, so this
			// creates a second one for the same count. Channels, UsePressureSensor,
			// SensorCylinder, OemSelectionNumber and TimeOfCapture are not set here and keep their
			// type defaults.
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
		public int CylinderCount
		{
			get
			{
				return cylinderCount;
			}
			// Any assignment, even of the same count, discards the current FiringOrder, so set
			// CylinderCount before customizing FiringOrder.
			set
			{
				cylinderCount = value;
				FiringOrder = new FiringOrder(cylinderCount);
			}
		}
		public double CylinderDisplacement
		{
			get
			{
				return cylinderDisplacement;
			}
			set
			{
				cylinderDisplacement = value;
			}
		}
		public double CompressionRatio
		{
			get
			{
				return compressionRatio;
			}
			set
			{
				compressionRatio = value;
			}
		}
		public FiringOrder FiringOrder
		{
			get
			{
				return firingOrder;
			}
			set
			{
				firingOrder = value;
			}
		}
		public bool UsePressureSensor
		{
			get
			{
				return usePressureSensor;
			}
			set
			{
				usePressureSensor = value;
			}
		}
		public int SensorCylinder
		{
			get
			{
				return sensorCylinder;
			}
			set
			{
				sensorCylinder = value;
			}
		}
		public bool CompensateForSensor
		{
			get
			{
				return compensateForSensor;
			}
			set
			{
				compensateForSensor = value;
			}
		}
		public double SensorVolume
		{
			get
			{
				return sensorVolume;
			}
			set
			{
				sensorVolume = value;
			}
		}
		public bool IsOem
		{
			get
			{
				return isOem;
			}
			set
			{
				isOem = value;
			}
		}
		public int OemSelectionNumber
		{
			get
			{
				return oemSelectionNumber;
			}
			set
			{
				oemSelectionNumber = value;
			}
		}
		public float FudgeFactor
		{
			get
			{
				return fudgeFactor;
			}
			set
			{
				fudgeFactor = value;
			}
		}
		/// <summary>
		/// Maps ChannelA to 1 when null and 0 otherwise, then compares that with embedded Int32
		/// entry 0, the same entry that seeds IsOem. For example, if that entry is 0 the result is
		/// true only once ChannelA is assigned. Changing IsOem later has no effect on this result.
		/// </summary>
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
				return timeOfCapture;
			}
			set
			{
				timeOfCapture = value;
			}
		}
	}
}
