/*
 * Event data that pairs an item with its integer index.
 */
namespace BrivaVik;

public class ItemEventArgs<T> : System.EventArgs
{
    public int Index;
    public T Item;
    public ItemEventArgs(int index, T item)
    {
        Index = index;
        Item = item;
    }
}
