/*
 * Builds an Icon from raw icon bytes read through a MemoryStream.
 */
using System.Drawing;
using System.IO;

namespace Velbebex.Windows.Forms;

public static class IconExtensions
{
    public static Icon FromBytes(byte[] bytes)
    {
        using var ms = new MemoryStream(bytes);

        return new Icon(ms);
    }
}
