/*
 * Aligns the selection on the primary element. A subclass supplies only the offset between two
 * bounding boxes and its undo text, and the shared Execute turns that offset into
 * TranslateX/TranslateY changes recorded in one edit transaction. The command listens to the view
 * model's selection, so its enabled state is queried again whenever the selection changes, and it
 * must be disposed to drop that handler. After the commit, the selection is refreshed so that its
 * display follows the moved elements.
 */
using System.Collections.Generic;
using System.Windows;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Moves every selected element but the primary one by the offset that lines its bounds up
    /// with the primary element's bounds, in one undo step.
    /// </summary>
    public abstract class AlignCommand : SceneCommand
    {
        protected AlignCommand(SceneViewModel vm)
            : base(vm)
        {
            // Subscribed here and removed in DisposeManagedResources; until then, the view model's
            // event holds a reference to this command.
            vm.SelectionChanged += ElementSelectionSet_Changed;
        }

        private void ElementSelectionSet_Changed(object sender, System.EventArgs e)
        {
            OnCanExecuteChanged();
        }

        protected override void DisposeManagedResources()
        {
            SceneViewModel.SelectionChanged -= ElementSelectionSet_Changed;
            base.DisposeManagedResources();
        }

        /// <summary>
        /// Gets the move that aligns an element's bounds with the primary bounds (both in the parent).
        /// </summary>
        protected abstract Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox);

        protected abstract string UndoDescription { get; }

        public override bool CanExecute(object parameter)
        {
            // Aligning needs a primary element and at least one other element to move, so a single
            // selection leaves the command disabled.
            return base.CanExecute(parameter) && SceneViewModel.ElementSelectionSet.Count >= 2;
        }

        public override void Execute(object parameter)
        {
            Base2DElement primary = (Base2DElement)SceneViewModel.ElementSelectionSet.PrimarySelection;
            Rect primaryBounds = primary.GetBoundsInParent();
            using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                // The selection is copied first, so changes to it while undo units are added
                // cannot break the enumeration.
                foreach (Base2DElement element in new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection))
                {
                    if (element == primary)
                    {
                        continue;
                    }
                    Point offset = GetOffset(primaryBounds, element.GetBoundsInParent());
                    // A zero offset adds no undo unit, so an element that is already aligned
                    // leaves no change behind. For example, with AlignLeft a primary Left of 10
                    // and an element Left of 40 give an X offset of -30, and a TranslateX of 5
                    // becomes RoundLength(-25).
                    if (offset.X != 0)
                    {
                        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "TranslateX", element.TranslateX, RoundingHelper.RoundLength(element.TranslateX + offset.X)));
                    }
                    if (offset.Y != 0)
                    {
                        transaction.AddUndoUnit(new PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "TranslateY", element.TranslateY, RoundingHelper.RoundLength(element.TranslateY + offset.Y)));
                    }
                }
                transaction.Commit();
            }
            // Runs after the transaction has been committed and closed, so the selection is
            // refreshed against the new positions.
            SceneViewModel.RefreshSelection();
        }
    }

    public class AlignLeftCommand : AlignCommand
    {
        public AlignLeftCommand(SceneViewModel vm) : base(vm) { }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(primaryBoundingBox.Left - elementBoundingBox.Left, 0);
        }

        protected override string UndoDescription { get { return StringTable.UndoUnit_AlignLeft; } }
    }

    public class AlignRightCommand : AlignCommand
    {
        public AlignRightCommand(SceneViewModel vm) : base(vm) { }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            // Matches right edges: a primary Right of 100 and an element Right of 80 give an X
            // offset of +20.
            return new Point(primaryBoundingBox.Right - elementBoundingBox.Right, 0);
        }

        protected override string UndoDescription { get { return StringTable.UndoUnit_AlignRight; } }
    }

    public class AlignTopCommand : AlignCommand
    {
        public AlignTopCommand(SceneViewModel vm) : base(vm) { }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(0, primaryBoundingBox.Top - elementBoundingBox.Top);
        }

        protected override string UndoDescription { get { return StringTable.UndoUnit_AlignTop; } }
    }

    public class AlignBottomCommand : AlignCommand
    {
        public AlignBottomCommand(SceneViewModel vm) : base(vm) { }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            return new Point(0, primaryBoundingBox.Bottom - elementBoundingBox.Bottom);
        }

        protected override string UndoDescription { get { return StringTable.UndoUnit_AlignBottom; } }
    }

    public class AlignMiddleCommand : AlignCommand
    {
        public AlignMiddleCommand(SceneViewModel vm) : base(vm) { }

        protected override Point GetOffset(Rect primaryBoundingBox, Rect elementBoundingBox)
        {
            // Matches vertical centers: primary Top 0 and Bottom 100 (center 50) with element Top
            // 10 and Bottom 30 (center 20) give a Y offset of +30.
            return new Point(0, (primaryBoundingBox.Top + primaryBoundingBox.Bottom) / 2.0 - (elementBoundingBox.Top + elementBoundingBox.Bottom) / 2.0);
        }

        protected override string UndoDescription { get { return StringTable.UndoUnit_AlignMiddle; } }
    }
}
