/*
 * Abstract inclusive PID range: subclasses supply Min and Max, and Contains accepts a PID equal to
 * either bound or anywhere between them.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.OBD.J2534.WwhObd;

namespace Velbebex.Automotive.OBD.Commands
{
    public abstract class BasePidRange : IPidRange
    {
        public abstract int Min { get; }
        public abstract int Max { get; }
        
        public static IEnumerable<int> IgnoreList
        {
            get
            {
                // Builds a new array on every read; the list holds only the Pid of an
                // ObdiiVehicleSpeed built with null.
                return new IObdiiPidLowerRequest[]
                {
                    new ObdiiVehicleSpeed(null), 
                }.Select(x => (int)x.Pid);
            }
        }

        public bool Contains(int pid)
        {
            return pid >= Min && pid <= Max;
        }
    }
}
