using System;
using Velbebex.Automotive.DSP;
using TorleLia;
using BrivaVik.Signals;
using SignalF = BrivaVik.Signals.SignalF;

namespace BrivaVik.LagOutput
{
    internal sealed class LagOutputWindow
    {
        private int _winStart;
        private float[] _data;
        private float _filterCenterValue;
        private readonly int _winLength;

        public LagOutputWindow(int winStart, int winLength)
        {
            _winStart = winStart;
            _winLength = winLength;
        }

        public float F_FilterCenterValue=> _filterCenterValue;

        private void F_FilterCenterValue_EC(float value) => _filterCenterValue = value;
        public int WinLength => _winLength;
        public float[] ReadOutputWindow(SignalF output, int rowRate)
        {
            if ((_winStart + WinLength) < output.Data.Length)
            {
                _data = new float[WinLength];
                Array.Copy(output.Data, _winStart, _data, 0, WinLength);
                _data = Velbebex.Automotive.DSP.Resample.LinearResample.Resample(_data, rowRate);
                F_FilterCenterValue_EC(ProcessingFunctions.PeakToPeak(_data));
                return _data;
            }
            return null;
        }

        public float[] Data => _data ?? Array.Empty<float>();
    }
}
