/*
 * An immutable 2D vector that stores both its cartesian and polar forms. It is created only
 * through the CartesianVector and PolarVector factories, each computing the other form, with the
 * angle passed through ProcessingFunctions.CheckAngle. Addition and subtraction work on X and Y.
 * Scaling, phase shifts, inversion and normalising rebuild the vector from phase and magnitude.
 */
using System;

namespace Velbebex.Automotive.DSP
{
    public class Vector
    {
        #region Fields

        private readonly double magnitude;
        private readonly double phase;
        private readonly double x;
        private readonly double y;

        #endregion

        #region Constructor

        /// <summary>
        /// Takes both forms without checking that they agree, which is why construction goes
        /// through the two factories.
        /// </summary>
        protected Vector(double x, double y, double angle, double magnitude)
        {
            this.x = x;
            this.y = y;
            phase = angle;
            this.magnitude = magnitude;
        }

        #endregion

        #region Methods

        public double Magnitude
        {
            get { return magnitude; }
        }

        public double Phase
        {
            get { return phase; }
        }

        public double X
        {
            get { return x; }
        }

        public double Y
        {
            get { return y; }
        }

        public static Vector operator +(Vector value1, Vector value2)
        {
            return CartesianVector(
                value1.X + value2.X,
                value1.Y + value2.Y);
        }

        public static Vector operator -(Vector value1, Vector value2)
        {
            return CartesianVector(
                value1.X - value2.X,
                value1.Y - value2.Y);
        }

        /// <summary>
        /// Keeps the phase and multiplies the magnitude. A negative scaler stores a negative
        /// magnitude: magnitude 2 at phase 0 scaled by -1 gives magnitude -2 and X = -2.
        /// </summary>
        public static Vector operator *(Vector vector, double scaler)
        {
            return PolarVector(vector.Phase, vector.Magnitude*scaler);
        }

        public static Vector CartesianVector(double x, double y)
        {
            // Atan2 gives the angle in radians; for example, (0, 1) gives π/2 with magnitude 1,
            // and (0, 0) gives angle 0 with magnitude 0.
            return new Vector(x, y,ProcessingFunctions.CheckAngle( Math.Atan2(y, x)), Math.Sqrt(x*x + y*y));
        }

        public static Vector PolarVector(double angle, double magnitude = 1)
        {
            return new Vector(magnitude*Math.Cos(angle), magnitude*Math.Sin(angle), ProcessingFunctions.CheckAngle(angle),magnitude);
        }

        public static double Distance(Vector v1, Vector v2)
        {
            return (v1 - v2).Magnitude;
        }

        public double Dot(Vector v)
        {
            return X*v.X + Y*v.Y;
        }

        public Vector AddPhaseShift(double angle)
        {
            return PolarVector(Phase + angle, Magnitude);
        }

        /// <summary>
        /// Takes the acos of the dot product of the two unit vectors, so the result lies between 0
        /// and π radians with no sign. For example, phases 0 and π/2 give π/2.
        /// </summary>
        public double PhaseDifference(Vector v)
        {
            return Math.Acos(this.Normalize().Dot(v.Normalize()));
        }

        public double PhaseDifference(double angle)
        {
            return Math.Acos(this.Normalize().Dot(PolarVector(angle)));
        }

        public Vector Invert()
        {
            // Rotates by π radians while keeping the magnitude, which points the vector the
            // opposite way.
            return AddPhaseShift(Math.PI);
        }

        /// <summary>
        /// Keeps only the phase and sets the magnitude to 1. A zero vector has phase 0, so it
        /// normalises to (1, 0).
        /// </summary>
        public Vector Normalize()
        {
            return PolarVector(this.Phase);
        }

        public override string ToString()
        {
            string s = "Phase: "+Phase+" deg, Amp: "+Magnitude;
            return s;
        }

        #endregion
    }
}
