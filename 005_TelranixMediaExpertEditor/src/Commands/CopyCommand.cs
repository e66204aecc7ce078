namespace Telranix.MediaExpert.Editor.Commands {
    using System.IO;
    using System.IO.Packaging;
    using System.Linq;
    using System.Windows;
    using Telranix.MediaExpert.Editor.Helpers;

    /// <summary>
    /// Puts the selected elements on the clipboard as PasteCommand reads them; a pixel selection goes as the
    /// bitmap of the document's pixels in it (the part that DeleteCommand cuts out).
    /// </summary>
    public class CopyCommand : EditorContextCommand {
        protected override bool CanExecuteOverride(object parameter) {
            return this.EditorContext.SelectedElements.Count > 0 || this.EditorContext.Document.SelectionLayer.Children.Count > 0;
        }

        protected override void OnExecute(object parameter) {
            var document = this.EditorContext.Document;
            var geometry = document.SelectionLayer.GetUnifiedGeometry();
            var data = new DataObject();

            if (!geometry.IsEmpty()) {
                var bitmap = BitmapSourceHelper.Rasterize(document, geometry, 96, 96);

                if (bitmap == null) {
                    return;
                }

                data.SetData(DataFormats.Bitmap, bitmap);
            }
            else {
                var stream = new MemoryStream();

                using (var package = Package.Open(stream, FileMode.Create)) {
                    NgmDocumentHelper.Serialize(this.EditorContext.SelectedElements.ToArray(), package, "Elements.xaml");
                }

                data.SetData("Telranix.MediaEditor.Elements", stream.ToArray());
            }

            Clipboard.SetDataObject(data, true);
        }
    }
}
