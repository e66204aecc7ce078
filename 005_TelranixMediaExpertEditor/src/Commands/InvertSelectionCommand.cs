/*
 * Replaces the selection with its complement within the page. The page rectangle minus the unified
 * selection geometry is flattened into a path, shifted so its bounds start at the origin, and
 * added back as a single selection element positioned at the original bounds.
 */
namespace Telranix.MediaExpert.Editor.Commands {
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public class InvertSelectionCommand : EditorContextCommand {
        protected override bool CanExecuteOverride(object parameter) {
            return true;
        }

        protected override void OnExecute(object parameter) {
            CreateUndo(Properties.Resources.InvertSelection);

            var document = EditorContext.Document;
            var selection = document.SelectionLayer;
            var geometry = selection.GetUnifiedGeometry();
            var pageGeometry = new RectangleGeometry(new Rect(document.Output.RenderSize));
            var invertedGeometry = new CombinedGeometry(GeometryCombineMode.Exclude, pageGeometry, geometry);
            var bound = invertedGeometry.Bounds;

            // The geometry moves to the origin while the element's render transform moves it back:
            // bounds at (10,20) give (-10,-20) here and (10,20) on the element.
            invertedGeometry.Transform = new TranslateTransform(-bound.X, -bound.Y);

            // An empty result, for example when the selection covers the whole page, leaves the
            // selection unchanged.
            if (bound.IsEmpty) {
                return;
            }

            selection.Children.Clear();

            var selectionDesigner = MediaExpert.Editor.SelectionDesigner.Current;
            var flatten = invertedGeometry.GetFlattenedPathGeometry();
            var path = new Path { Data = flatten };
            var element = selectionDesigner.CreateElement(path);

            element.RenderTransform = new TranslateTransform(bound.X, bound.Y);
            selectionDesigner.AddElement(element, Properties.Resources.InvertSelection + " {0}");
        }
    }
}
