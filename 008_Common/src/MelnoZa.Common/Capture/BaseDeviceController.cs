/*
 * Abstract base for capture device controllers. Subclasses supply the converter, start, stop and
 * disposal, and call the protected raisers to publish connection changes, new three-channel signal
 * data and a signal's vertical range. Each raiser copies its event to a local before the null
 * check, so a subscriber removed between the check and the call cannot cause a null invocation.
 */
namespace MelnoZa.Common.Capture
{
    using System;
    using Velbebex.Devices;
    using BrivaVik.Signals;

    public abstract class BaseDeviceController : IDisposable
    {
	    public abstract IConverter Converter { get; set; }

	    public abstract void StartController();

	    public abstract void StopController();

        public event Action<double, double> NewMinMax;

	    public event Action<SignalF, SignalF, SignalF> NewData;
		
	    public event EventHandler Disconnected;
		
	    public event EventHandler Connected;
		
	    public abstract void Dispose();

        protected virtual void OnDisconnected()
        {
            EventHandler handler = this.Disconnected;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnConnected()
        {
            EventHandler handler = this.Connected;
            if (handler != null)
            {
                handler.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnNewData(
            SignalF vibration1Signal, SignalF vibration2Signal, 
            SignalF opticalStrobeSignal)
        {
            Action<SignalF, SignalF, SignalF> handler = this.NewData;
            if (handler != null)
            {
                handler.Invoke(vibration1Signal, vibration2Signal, opticalStrobeSignal);
            }
        }

        /// <summary>
        /// Forwards the low and high bounds of the signal's RangeY; this method is not virtual. A
        /// null signal throws only when a subscriber is attached, because RangeY is read only
        /// inside the null check.
        /// </summary>
        protected void OnNewMinMax(BrivaVik.Signals.Signal s)
        {
            Action<double, double> handler = this.NewMinMax;
            if (handler != null)
            {
                handler.Invoke(s.RangeY.Low, s.RangeY.High);
            }
        }
    }
}
