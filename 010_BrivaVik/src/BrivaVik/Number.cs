/*
 * Wraps a value of any type T so that +, -, * and / can be written on it. Each operator delegates
 * to an ICalculator<T> that Calculator.Create<T>() builds once per closed type T, and implicit
 * conversions let plain T values flow in and out.
 */
namespace BrivaVik
{
    public struct Number<T>
    {
        public static implicit operator Number<T>(T a) => new Number<T>(a);
        public static implicit operator T(Number<T> a) => a.Value;

        public static Number<T> operator +(Number<T> a, Number<T> b) => (Number<T>)calculator.Add(a.Value, b.Value);
        public static Number<T> operator -(Number<T> a, Number<T> b) => (Number<T>)calculator.Subtract(a.Value, b.Value);
        public static Number<T> operator *(Number<T> a, Number<T> b) => (Number<T>)calculator.Multiply(a.Value, b.Value);
        public static Number<T> operator /(Number<T> a, Number<T> b) => (Number<T>)calculator.Divide(a.Value, b.Value);

        private Number(T t) { Value = t; }

        private T Value;

        private static ICalculator<T> calculator = Calculator.Create<T>();
    }
}
