using System.Drawing;

namespace BrivaVik;

/// <summary>
/// A basic printable item interface.
/// </summary>
public interface IPrintable
{
    /// <summary>
    /// Print the current object.
    /// </summary>
    /// <param name="g">The g.</param>
    /// <param name="area">The area.</param>
    void Print(Graphics g, Rectangle area);

    /// <summary>
    /// Property for keeping track of the current page.
    /// </summary>
    int Page { get; set; }

    /// <summary>
    /// Property for keeping track of the height the object takes.
    /// </summary>
    int PrintHeight { get; set; }
}
