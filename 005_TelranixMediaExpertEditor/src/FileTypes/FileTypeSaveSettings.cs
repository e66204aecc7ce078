using System.Windows;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    /// <summary>
    /// Base of a format's save options. Freezable, so a frozen copy can be read by a saving thread.
    /// </summary>
    public abstract class FileTypeSaveSettings : Freezable
    {
    }
}
