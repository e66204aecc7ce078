using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface;
using Telranix.Core;
using Telranix.Documents;

namespace BRAVATRO.Shell.AldeTro
{
    /// <summary>The pictures embedded in the open design documents: "package://image_N.ext" is the Nth picture that
    /// the active document keeps (PrintDocument writes these paths when it saves).</summary>
    public class PackageFileSystem : FileSystem
    {
        private readonly IDocumentService _documentService;

        public PackageFileSystem(IDocumentService documentService)
        {
            _documentService = documentService;
            Name = "package";
        }

        public override FileSystemResult<T> GetFile<T>(string path)
        {
            var document = _documentService.ActiveDocument as PrintDocument;
            string name = Path.GetFileNameWithoutExtension(path.Substring(path.LastIndexOf(DirectorySeparator) + 1));
            int index;
            if (document == null || typeof(T) != typeof(FSPhoto) || !name.StartsWith("image_", StringComparison.Ordinal)
                || !int.TryParse(name.Substring(6), out index) || index < 1 || index > document.EmbededImageCache.Count)
            {
                return base.GetFile<T>(path);
            }

            return new FileSystemResult<T>(null, (T)(object)new FSPhoto(document.EmbededImageCache[index - 1].Data));
        }

        public override void GetFileAsync<T>(string path, object userState, FileSystemResultEventHandler<T> callback)
        {
            FileSystemResult<T> result = GetFile<T>(path);
            callback(this, new FileSystemResultEventArgs<T>(result.Error, false, userState, result.Result));
        }
    }

    /// <summary>Kinds of the design module's files by their names: pictures, and cliparts (XAML drawings, FSClipart).</summary>
    public static class AldeTroPathExtensions
    {
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".wdp", ".jxr" };
        private static readonly string[] ClipartExtensions = { ".xaml" };

        public static bool IsImage(this string path) { return HasExtension(path, ImageExtensions); }

        public static bool IsClipart(this string path) { return HasExtension(path, ClipartExtensions); }

        /// <summary>The nearest ancestor of the element, in the visual tree, of the given type (or derived from it).</summary>
        public static DependencyObject ParentOfKind(this DependencyObject element, Type type)
        {
            for (var parent = element == null ? null : VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (type.IsInstanceOfType(parent)) { return parent; }
            }

            return null;
        }

        private static bool HasExtension(string path, string[] extensions)
        {
            return !string.IsNullOrEmpty(path) && extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int X;
        public int Y;
    }

    /// <summary>Where the mouse is on the screen, also during a drag and drop (when WPF does not report it).</summary>
    public static class MouseHelper
    {
        public static Win32Point CursorPos
        {
            get
            {
                var point = new Win32Point();
                GetCursorPos(ref point);
                return point;
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point point);
    }

    /// <summary>A combo box of the installed font families; <see cref="PreloadFonts"/> reads them ahead, off the UI
    /// thread, so the first one opened does not wait.</summary>
    public class FontComboBox : ComboBox
    {
        private static List<FontFamily> _fonts;

        public FontComboBox()
        {
            ItemsSource = Fonts;
            DisplayMemberPath = "Source";
        }

        public static void PreloadFonts()
        {
            ThreadPool.QueueUserWorkItem(o => { var fonts = Fonts; });
        }

        private static List<FontFamily> Fonts
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _fonts, () => System.Windows.Media.Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList());
            }
        }
    }
}
