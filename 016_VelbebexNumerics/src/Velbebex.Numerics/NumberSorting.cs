/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Velbebex.Numerics
{
    public class NumberSorting
    {

        public NumberSorting()
        {
        }

    }
}
