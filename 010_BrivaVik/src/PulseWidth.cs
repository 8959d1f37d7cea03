using System.Linq;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BrivaVik
{
	/// <summary>
	/// measures pulse widths or duty cycles of a two-level signal
	/// </summary>
	public class PulseWidth
	{
        public enum PulseWidthMode
        {
            /// <summary>
            /// time from rising to falling edge
            /// </summary>
            HighPulse,
            
            /// <summary>
            /// time from falling to rising edge
            /// </summary>
            LowPulse,

            /// <summary>
            /// high time relative to the period
            /// </summary>
            HighDutyCycle,

            /// <summary> low time relative to the period </summary>
            LowDutyCycle
        }
        private enum PulseEdge
        {
            Rising,
            Falling
        }

		protected PulseWidthMode mode;
        protected int maxCycles;

		public PulseWidth() 
        { 
            // Mode 0 is HighPulse; a maxCycles of -1 means no limit on the number of samples.
            mode = 0;
            maxCycles = -1;
        }

        public PulseWidth(PulseWidthMode mode)
        {
            this.mode = mode;
            maxCycles = -1;
        }

        public PulseWidth(PulseWidthMode mode, int maxCycles)
        {
            this.mode = mode;
            this.maxCycles = maxCycles;
        }

		public XYSignalD Run(SignalS s)
		{
            XYSignalD res = new XYSignalD();

            if (mode == PulseWidthMode.LowDutyCycle || mode == PulseWidthMode.HighDutyCycle)
                res.UnitY = StaticUnits.Percentage;

            res.UnitX = s.UnitX;

            if (mode == PulseWidthMode.LowPulse || mode == PulseWidthMode.HighPulse)
                res.UnitY = s.UnitX;

            // threshold in the middle of the value range
            short threshold = (short)((s.RangeY.Low + s.RangeY.Length / 2) / s.ScaleY);

            // OffsetX - 1 lies before any sample time, so the "> OffsetX" checks below only pass
            // once an edge has really been seen.
            double timePosEdge0 = s.OffsetX - 1; // logical "not set"
			double timePosEdge1;
            double timeNegEdge = s.OffsetX - 1; // logical "not set"

            // Data must hold at least one sample. The state is taken from the first sample so the
            // starting level is not counted as an edge, and the incomplete first pulse is skipped.
            PulseEdge actual = PulseEdge.Rising;
            if (s.Data[0] > threshold)
                actual = PulseEdge.Falling;
            
            // start measuring
            for (int i = 0; i < s.Data.Length; i++)
            {
                switch(actual)
                {
				    case PulseEdge.Rising: // detect posEdge
					    if (s.Data[i] > threshold)
					    {
						    timePosEdge1 = i * s.ScaleX + s.OffsetX;
						    switch (mode)
						    {
							    case PulseWidthMode.LowPulse: // measure: t_l to t_f
                                    {
								      if (timeNegEdge > s.OffsetX)
									    // [t_l,t_f]
									    res.AddSample(timeNegEdge, MeasureLowPulseWidth(timeNegEdge, timePosEdge1));
                                      break;
                                    }
							    // Each sample is placed at the start of its period; e.g. rising at
							    // 1.0, falling at 1.3 and rising at 2.0 give 0.3/1.0 = 0.3.
							    case PulseWidthMode.HighDutyCycle: // measure: (t_l-t_f_old)/(t_f-t_f_old)
                                    {
								      if (timePosEdge0 > s.OffsetX)
									    // [t_f_old,t_l]/[t_f_old,t_f]
									    res.AddSample(timePosEdge0, MeasureHighDutyCycle(timePosEdge0, timeNegEdge, timePosEdge1));
                                      break;
                                    }
						    }

						    // Only updated after the measurement, so the duty cycle can still use
						    // the previous rising edge as the period start.
						    timePosEdge0 = timePosEdge1;
						    actual = PulseEdge.Falling;
					    }
					    break;
				    case PulseEdge.Falling: // detect negEdge
					    if (s.Data[i] <= threshold)
					    {
						    double timeNegEdge1 = i * s.ScaleX + s.OffsetX;

						    switch (mode)
						    {
							    case PulseWidthMode.HighPulse:
								    if (timePosEdge0 > s.OffsetX)
									    // [t_f,t_l]
									    res.AddSample(timePosEdge0, MeasureHighPulseWidth(timePosEdge0, timeNegEdge1));
								    break;
							    case PulseWidthMode.LowDutyCycle:
								    if (timeNegEdge > s.OffsetX)
									    // [t_l_old,t_f]/[t_l_old,t_l]
									    res.AddSample(timeNegEdge, MeasureLowDutyCycle(timeNegEdge, timePosEdge0, timeNegEdge1));
								    break;
						    }

						    timeNegEdge = timeNegEdge1;
						    actual = PulseEdge.Rising;
					    }
					    break;
                }

              // It's possibly not a good idea to measure over all loaded points, since offline viewing will not handled that well
              if (maxCycles > 0 && res.DataLength >= maxCycles)
                  break;
            }
            res.Invalidate();

			return res;
		}

		protected double MeasureHighPulseWidth(double timePosEdge, double timeNegEdge)
		{
			return timeNegEdge - timePosEdge;
		}

		protected double MeasureLowPulseWidth(double timeNegEdge, double timePosEdge)
		{
			return timePosEdge - timeNegEdge;
		}

		protected double MeasureHighDutyCycle(double timePosEdge0, double timeNegEdge, double timePosEdge1)
		{
			return (timeNegEdge - timePosEdge0) / (timePosEdge1 - timePosEdge0);
		}

		protected double MeasureLowDutyCycle(double timeNegEdge0, double timePosEdge, double timeNegEdge1)
		{
			return (timePosEdge - timeNegEdge0)/ (timeNegEdge1 - timeNegEdge0);
		}
	}
}
