/*
 * Decodes an Image from a byte array read through a MemoryStream.
 */
using System.Drawing;
using System.IO;

namespace Velbebex.Windows.Forms;

public static class ImageExtensions
{
    public static Image FromBytes(byte[] bytes)
    {
        return Image.FromStream(new MemoryStream(bytes));
    }
}
