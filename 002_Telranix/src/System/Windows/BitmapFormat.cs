/*
 * Enumerates bitmap file formats, ending with an Unknown member.
 */
namespace System.Windows
{
    public enum BitmapFormat
    {
        Jpeg,
        Png,
        Bmp,
        Tiff,
        Gif,
        Wmp,
        Unknown
    }
}
