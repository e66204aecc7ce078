/*
 * Pastes clipboard content into the document. If the clipboard holds neither the editor's element
 * format, a bitmap nor a file drop, it shows a message. Otherwise it records one undo step and
 * reads serialized elements or, failing that, a bitmap, and then any dropped image files as well.
 * Every path adds through the current document designer and selects what it adds; afterwards the
 * selection layer is cleared and the pointer tool is chosen.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System;
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Telranix.MediaExpert.Editor.Helpers;
    using Properties;

    public class PasteCommand : EditorContextCommand {
        private static void ReadElements(IDataObject dataObject) {
            // The element format carries a byte array holding a package whose Elements.xaml part
            // deserializes to an element array.
            var data = (byte[]) dataObject.GetData("Telranix.MediaEditor.Elements");
            var stream = new MemoryStream(data);

            ElementBase[] elements;

            // The package is disposed once deserialized; the elements outlive it.
            using (var package = Package.Open(stream, FileMode.Open)) {
                elements = (ElementBase[]) NgmDocumentHelper.Deserialize(package, "Elements.xaml");
            }

            var designer = DocumentDesigner.Current;

            foreach (var element in elements) {
                // Selection flags carried over from the copy are cleared on each element and its
                // children before adding; the pasted elements are selected only after all have
                // been added and renamed.
                element.IsSelected = false;
                element.ForEachChild(d => d.IsSelected = false);
                designer.AddElement(element, null);

                var name = DisplayInfo.GetDisplayName(element);

                if (string.IsNullOrEmpty(name)) {
                    name = Resources.Element;
                }

                // A trailing number is replaced: "Image 3" gives base "Image " and the pattern
                // "Image {0}", while "Logo" has no number and becomes "Logo {0}".
                var lastPart = name.Split(' ').Last();
                var root = DocumentDesigner.Current.RootElement;
                string result;
                int lastNumber;

                if (int.TryParse(lastPart, out lastNumber)) {
                    var baseName = name.Replace(lastNumber.ToString(), "");
                    result = DocumentHelper.GetNextElementName(root, baseName + "{0}");
                }
                else {
                    result = DocumentHelper.GetNextElementName(root, name + " {0}");
                }

                DisplayInfo.SetDisplayName(element, result);
            }

            foreach (var element in elements) {
                element.IsSelected = true;
            }
        }

        private static void ReadFileDrops(IDataObject dataObject) {
            // Missing data or data that isn't a string array returns at once; empty entries are
            // skipped, as are files for which DecodeImage returns null.
            var files = dataObject.GetData(DataFormats.FileDrop) as string[];

            if (files == null) {
                return;
            }

            var designer = DocumentDesigner.Current;

            foreach (var file in files) {
                if (string.IsNullOrEmpty(file)) {
                    continue;
                }

                var image = BitmapSourceHelper.DecodeImage(file);

                if (image != null) {
                    var element = designer.CreateElement(image);

                    designer.AddElement(element, Resources.ImageDisplayName);
                    element.IsSelected = true;
                }
            }
        }

        private static void ReadImage(IDataObject dataObject) {
            var image = (BitmapSource) dataObject.GetData(DataFormats.Bitmap);
            // The clipboard bitmap is round-tripped through a BMP encoder and decoder, so the
            // element receives a bitmap decoded from in-memory BMP data.
            var memoryStream = new MemoryStream();
            var encoder = new BmpBitmapEncoder {
                Frames = { BitmapFrame.Create(image) }
            };

            encoder.Save(memoryStream);
            memoryStream.Position = 0;

            // With BitmapCacheOption.None decoding is deferred, so the memory stream must stay
            // open and is not disposed here.
            var bmp = new BmpBitmapDecoder(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.None);

            image = bmp.Frames[0];

            var designer = DocumentDesigner.Current;

            var element = designer.CreateElement(image);

            element.IsSelected = true;
            designer.AddElement(element, Resources.ImageDisplayName);
        }

        protected override void OnExecute(object parameter) {
            var data = Clipboard.GetDataObject();

            if (data == null) {
                return;
            }

            var hasData = data.GetDataPresent("Telranix.MediaEditor.Elements") || data.GetDataPresent(DataFormats.Bitmap) ||
                          data.GetDataPresent(DataFormats.FileDrop);

            if (!hasData) {
                // The main window's title serves as the caption, and the command returns before
                // any undo step is recorded.
                Helpers.Helper.GetService<IMessageDialogService>().Show(Resources.NoImageOrDrawingElementInClipboard,
                                                                        Application.Current.MainWindow.Title, MessageBoxButton.OK,
                                                                        MessageBoxImage.Hand, MessageBoxResult.OK);
                return;
            }

            CreateUndo(Resources.Paste);

            // Elements take precedence over a bitmap when both are present; file drops are read in
            // addition to either.
            if (data.GetDataPresent("Telranix.MediaEditor.Elements")) {
                ReadElements(data);
            }
            else if (data.GetDataPresent(DataFormats.Bitmap)) {
                ReadImage(data);
            }

            if (data.GetDataPresent(DataFormats.FileDrop)) {
                ReadFileDrops(data);
            }

            EditorContext.Document.SelectionLayer.Children.Clear();
            this.EditorContext.Tool = (MediaExpert.Editor.Tools.Tool) Application.Current.FindResource("PointerTool");
        }
    }
}
