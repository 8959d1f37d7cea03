/*
 * Base for signals whose samples are counted by dataLength: RangeX maps sample positions through
 * ConvertX to give the X extent, subclasses supply the Y extent, and ScaleX and DataLength refuse
 * assignment unless overridden.
 */
using System;

using BrivaVik.Ranges;
using BrivaVik;

namespace BrivaVik.Signals
{
    public abstract class XYSignal : Signal
    {
        protected int dataLength;
        public virtual int DataLength 
        {
            get { return dataLength; }
            // Assignment throws, so a subclass that allows resizing must override this setter.
            set { throw new NotSupportedException(); }
        }


        public abstract RangeD GetRangeY(RangeD rangeX);
        public abstract RangeD GetRangeY(double start, double end);


        public override double ScaleX
        {
            get
            {
                return Constants.GetDouble(3);
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        public override RangeD RangeX
        {
            get
            {
                if (dataLength > Constants.GetInt(0))
                {
                    // Both ends pass through ConvertX, so the range is in X units rather than
                    // sample positions.
                    return new RangeD(ConvertX(Constants.GetInt(0)), ConvertX(dataLength - Constants.GetInt(2)));
                }
                else
                {
                    return new RangeD(ConvertX(Constants.GetInt(0)), ConvertX(Constants.GetInt(0)));
                }
            }
        }


        public XYSignal()
            : 
            base()
        { 
        }

        protected XYSignal(XYSignal s)
            :
            base(s)
        {
            // Copying the sample count lets the new signal report the same RangeX as the source.
            dataLength = s.dataLength;
        }

        
    }
}
