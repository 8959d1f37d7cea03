/*
 * Lists the three balance weight styles: nut, jubilee or free.
 */
namespace PropshaftBalancing
{
    public enum WeightStyle
    {
        Nut,
        Jubilee,
        Free
    }
}
