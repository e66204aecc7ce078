/*
 * Turns selected non-path shapes into path elements. PathConversionHelper decides what can be
 * converted and turns a shape's rendered geometry into a PathGeometry. ConvertToPath builds the
 * new path element and copies the visual properties across. The command is enabled while any
 * selected element is convertible; on execute it swaps each convertible element for its path
 * inside one undoable transaction and then reselects the results.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.Documents.Undo;
using Telranix.AldeTro.DesignSurface.Models;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Linq;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    internal static class PathConversionHelper
    {
        /// <summary>
        /// Path elements are excluded because they already are paths; every other shape qualifies
        /// and non-shapes do not.
        /// </summary>
        public static bool CanConvert(SceneElement element)
        {
            if (element is ShapeElement && !(element is PathElement))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// AddGeometry copies the geometry into a fresh PathGeometry, so any geometry kind ends up
        /// as path figures.
        /// </summary>
        private static PathGeometry SimplifyGeometry(Geometry geometry, bool removeSmoothJoin, bool removeInvisible)
        {
            PathGeometry ret = new PathGeometry();
            ret.AddGeometry(geometry);
            return ret;
        }

        /// <summary>
        /// Returns an empty array for elements that CanConvert rejects, otherwise one geometry
        /// taken from the shape's RenderedGeometry.
        /// </summary>
        public static PathGeometry[] ConvertToPathGeometries(SceneElement element)
        {
            if (!CanConvert(element))
                return new PathGeometry[0];

            List<PathGeometry> ret = new List<PathGeometry>();
            if(element is ShapeElement)
            {
                bool removeInvisible = true;
                PathGeometry geometry = SimplifyGeometry(((ShapeElement)element).RenderedGeometry, true, removeInvisible);
                ret.Add(geometry);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Never returns null: no geometry yields an empty PathGeometry, and several geometries are
        /// merged into the figures of the first.
        /// </summary>
        public static PathGeometry ConvertToPathGeometry(SceneElement element)
        {
            PathGeometry[] geometries = ConvertToPathGeometries(element);

            if (geometries.Length == 0)
                return new PathGeometry();

            if (geometries.Length > 1)
            {
                for (int i = 1; i < geometries.Length; ++i)
                {
                    geometries[0].AddGeometry(geometries[i]);
                }
            }

            return geometries[0];
        }
    }

    public class ConvertToPathCommand : SceneCommand
    {
        #region Conversion

        /// <summary>
        /// Creates a PathDocumentNode and gets its scene element from the view model. It then
        /// copies size, opacity, transform origin, transform and effects, plus stroke, fill and
        /// thickness for shapes. Transform, effects and brushes go through CloneCurrentValue, so
        /// the new element gets its own copies rather than the original's objects.
        /// </summary>
        public static PathElement ConvertToPath(Base2DElement element)
        {
            SceneViewModel viewModel = element.ViewModel;

            PathElement target = (PathElement)viewModel.GetSceneElement(DocumentNodeFactory.CreateInstance(typeof(PathDocumentNode)));

            PathGeometry geometry = PathConversionHelper.ConvertToPathGeometry(element);

            Rect bounds = element.GetBounds();
            target.Width = element.Width;
            target.Height = element.Height;
            target.Opacity = element.Opacity;
            target.RenderTransformOrigin = element.RenderTransformOrigin;
            target.RenderTransform = element.RenderTransform.CloneCurrentValue();
            foreach (Effect effect in element.Effects)
            {
                target.Effects.Add(effect.CloneCurrentValue());
            }

            if (element is ShapeElement)
            {
                ShapeElement shape = element as ShapeElement;
                // A null brush stays null instead of being cloned.
                target.Stroke = shape.Stroke != null ? shape.Stroke.CloneCurrentValue() : null;
                target.Fill = shape.Fill != null ? shape.Fill.CloneCurrentValue() : null;
                target.StrokeThickness = shape.StrokeThickness;
            }

            target.PathGeometry = geometry; return target;
        }
        #endregion

        public ConvertToPathCommand(SceneViewModel vm)
            : base(vm)
        {
            // Selection changes re-raise CanExecuteChanged so the enabled state follows the
            // selection; DisposeManagedResources removes this handler.
            vm.ElementSelectionSet.Changed += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.ElementSelectionSet.Changed -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            // Counts convertible elements; one is enough to enable the command.
            int elem = 0;

            foreach (Telranix.DesignSurface.SceneElement node in SceneViewModel.ElementSelectionSet.Selection)
            {
                if (PathConversionHelper.CanConvert(node))
                {
                    elem++;
                }
            }
            return elem > 0;
        }

        public override void Execute(object parameter)
        {
            // The selection is copied first because it is cleared below and then rebuilt from this
            // list.
            List<SceneElement> originals = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
            Telranix.DesignSurface.SceneElement primary = SceneViewModel.ElementSelectionSet.PrimarySelection;
            List<SceneElement> selection = new List<SceneElement>();
            SceneElement newPrimary = null;
            using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(StringTable.UndoUnit_ConvertToPath))
            {
                SceneViewModel.ElementSelectionSet.Clear();
                foreach (SceneElement oldElement in originals)
                {
                    SceneElement element = oldElement;
                    // Elements that cannot be converted are kept unchanged and stay selected.
                    if (!(oldElement is PathElement) && PathConversionHelper.CanConvert(oldElement))
                    {
                        // The index is read before conversion. The undo unit then puts the new
                        // node in place of the old one at that index in the active insertion
                        // point's node.
                        int oldElementIndex = oldElement.ParentNode.Children.IndexOf(oldElement);
                        element = ConvertToPath(oldElement as Base2DElement);

                        transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, 
                                                    SceneViewModel.ActiveSceneInsertionPoint.DocumentNode, oldElementIndex, oldElement.DocumentNode, element.DocumentNode));
                    }
                    // The primary selection maps to its replacement, or to itself if it was not
                    // converted. If the primary is not among the originals, newPrimary stays null.
                    if (oldElement == primary)
                    {
                        newPrimary = element;
                    }
                    selection.Add(element);
                }
                SceneViewModel.ElementSelectionSet.SetSelection(selection, newPrimary);
                transaction.Commit();
            }
        }
    }
}
