using System;
using Flee.PublicTypes;
using QuavoRix;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD.Commands
{
    /// <summary>
    /// Contains routines to convert pid inputs and responses.
    /// </summary>
    public static class CustomObdiiFunctions
    {
            /// <summary>
            /// Reads the floored value as an 8-bit two's complement byte. Only 0 to 255 after
            /// flooring is accepted, so 127.9 gives 127 and 200 gives -56.
            /// </summary>
            public static Int32 Signed(double value)
         {
             if (Math.Floor(value) > 255) { throw new ArgumentOutOfRangeException("value"); }
             if (Math.Floor(value) < 0) { throw new ArgumentOutOfRangeException("value"); }
             var byteValue = (Byte)Math.Floor(value);

             if ((byteValue & 0x80) == 0x00)
             {
                 return byteValue;
             }
             
             // Negative branch, worked for 200 (0xC8): 0xC8 ^ 0xFF = 0x37 = 55, plus 1 is 56,
             // negated to -56.
             return -((byteValue ^ 0xFF) + 1);
         }
    }


    public abstract class ObdiiBase<T> : IObdiiPidLowerRequest, IObdiiModeLowerRequest, IDuplicateCheck, ICloneable
    {
        public const int StandardTimeout = 150;
        public abstract ObdiiMode TestMode { get; }
        public byte TestModeInResponseMessage
        {
            // A positive reply carries the request mode plus 0x40, so mode 0x09 answers with 0x49.
            get { return (Byte)((Byte)TestMode + 0x40); }
        }
        public abstract byte Pid { get; }

        int failedResponseCount;
        public int FailedResponseCount { get {return failedResponseCount;} set{failedResponseCount=value;}}

        private T result;
        public T Result { get {return result; }  protected set {result=value; } }

        private UnitBase unit;
        public UnitBase Units { get { return Unit; } set { Unit = value; } }
        protected UnitBase Unit { get { return unit; } set { unit = value; } }


        public abstract uint TimeoutInMilliseconds { get; }
        public abstract string Name { get; }
        public abstract string Formula { get; }
        public abstract void InterpretRawResponseData(ReadOnlySpan<byte> response);
        protected ObdiiBase()
        {
            // Formulas can call Math members by name, and integer literals evaluate as doubles.
            Unit = StaticUnits.Unit;
            Context = new Flee.PublicTypes.ExpressionContext();
            Context.Imports.AddType(typeof(Math));
            Context.Options.IntegersAsDoubles = true;
        }

        protected ObdiiBase(UnitBase units)
            : this()
        {
            Unit = units;
        }

        protected IGenericExpression<Double> GenericExpression { get; set; }

        protected ExpressionContext Context { get;  }

        public bool ValidateResponse(System.Collections.Generic.List<Byte> response)
        {
            // Masking with 0x3F strips the 0x40 reply bit so a reply matches its request mode. The
            // list must hold at least two bytes, or indexing throws.
            if ((response[0] & 0x3F) == (Byte)TestMode)
            {
                return (response[1] == Pid);
            }
            return false;
        }

        public IObdiiPidLowerRequest DeepCopy()
        {
            var cloned = (IObdiiPidLowerRequest)MemberwiseClone();

            // Some object types are copied by reference instead of true value (such as lists or other objects).
            // This function allows each command to do any manual copying operations it must in addition to memberwise clone.
            // By placing it here we don't have to copy this line of code to all instances of this interface.
            PerformManualCloningOperations(cloned);

            return cloned;
        }

        public object Clone()
        {
            return DeepCopy();
        }

        /// <summary>
        /// Called so a command can manually implement NON-memberwise operations, such as providing a deep clone of
        /// a unit object.
        /// MemberwiseClone() copies the <b>reference</b> to the units class, while a deep clone copies the <b>values</b> of the unit objects to the new
        /// unit object.
        /// </summary>
        protected virtual void PerformManualCloningOperations(IObdiiPidLowerRequest newClone)
        {
            var cloned = newClone as ObdiiBase<T>;

            if (cloned == null) return;

            if (Unit != null)
            {
                // The unit is cloned so that the copy and the original never share one unit
                // object.
                cloned.Unit = (UnitBase)Unit.Clone();
            }
        }

        /// <summary>
        /// Checks if a provided command is the same as this one.  Makes sure PID #s are the same, and the formula for 
        /// interpreting them is the same.
        /// </summary>
        public bool IsDuplicate(IObdiiPidLowerRequest pid)
        {
            // Only ObdiiBase<double> commands can match, so commands of any other result type are
            // never duplicates. Formulas are compared with all whitespace removed.
            if (pid as ObdiiBase<double> == null) return false;
            if (((ObdiiBase<double>) pid).Pid != Pid) return false;
            var pidSameFormula = (StringTools.RemoveWhitespace(((ObdiiBase<double>)pid).Formula) == StringTools.RemoveWhitespace(Formula));
            return pidSameFormula;
        }
    }
}
