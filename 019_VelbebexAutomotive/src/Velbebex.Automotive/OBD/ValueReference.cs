/*
 * Wraps a value type in a class so several holders can share and update one value. It starts at
 * the given value, or the type's default.
 */
namespace Velbebex.Automotive.OBD
{
    public class ValueReference<T> 
        
        where T:struct
    {
        private T _value;
        
        public ValueReference(T initialValue = default(T))
        {
            _value = initialValue;
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
