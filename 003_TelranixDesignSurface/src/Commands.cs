using System;
using System.Windows.Input;
using Telranix.Core;

namespace Telranix.DesignSurface.Commands
{
    /// <summary>
    /// Base of the commands that run against the base object (a scene view model or view).
    /// </summary>
    public abstract class DesignSurfaceCommand : DisposableObject, ICommand
    {
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells the bound controls that CanExecute may give another answer.
        /// </summary>
        protected void OnCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                this.CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// A command that changes the scene of a view model.
    /// </summary>
    public abstract class SceneCommand : DesignSurfaceCommand
    {
        protected SceneCommand(SceneViewModel viewModel)
        {
            this.SceneViewModel = viewModel;
        }

        public SceneViewModel SceneViewModel { get; private set; }
    }

    /// <summary>
    /// A command that acts on a view (zoom, fit).
    /// </summary>
    public abstract class SceneViewCommand : DesignSurfaceCommand
    {
        protected SceneViewCommand(SceneView view)
        {
            this.SceneView = view;
        }

        public SceneView SceneView { get; private set; }
    }
}

namespace Telranix.DesignSurface.Commands
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Undoes the last step of the document, or redoes the last undone one.
    /// </summary>
    public class UndoCommand : SceneCommand
    {
        private readonly bool _redo;

        public UndoCommand(SceneViewModel viewModel, bool redo) : base(viewModel)
        {
            _redo = redo;
        }

        public override bool CanExecute(object parameter)
        {
            return _redo ? SceneViewModel.Document.CanRedo : SceneViewModel.Document.CanUndo;
        }

        public override void Execute(object parameter)
        {
            if (_redo)
            {
                SceneViewModel.Document.Redo(null);
            }
            else
            {
                SceneViewModel.Document.Undo(null);
            }
        }
    }

    /// <summary>
    /// Selects every selectable child of the insertion point, or none.
    /// </summary>
    public class SelectAllCommand : SceneCommand
    {
        private readonly bool _selectNone;

        public SelectAllCommand(SceneViewModel viewModel, bool selectNone) : base(viewModel)
        {
            _selectNone = selectNone;
        }

        public override bool CanExecute(object parameter)
        {
            return SceneViewModel.ActiveSceneInsertionPoint != null;
        }

        public override void Execute(object parameter)
        {
            if (_selectNone)
            {
                SceneViewModel.ElementSelectionSet.Clear();
            }
            else
            {
                SceneViewModel.ElementSelectionSet.SetSelection(SceneViewModel.ActiveSceneInsertionPoint.Children.Where(e => e.IsSelectable), null);
            }
        }
    }

    /// <summary>
    /// Removes the selected elements in one undo step.
    /// </summary>
    public class DeleteCommand : SceneCommand
    {
        private readonly string _undoDescription;

        public DeleteCommand(SceneViewModel viewModel, string undoDescription) : base(viewModel)
        {
            _undoDescription = undoDescription;
        }

        public override bool CanExecute(object parameter)
        {
            return !SceneViewModel.ElementSelectionSet.IsEmpty;
        }

        public override void Execute(object parameter)
        {
            List<SceneElement> elements = new List<SceneElement>(SceneViewModel.ElementSelectionSet.Selection);
            SceneViewModel.ElementSelectionSet.Clear();
            using (SceneEditTransaction transaction = SceneViewModel.Document.CreateEditTransaction(_undoDescription))
            {
                // Last first, so the recorded indexes stay valid for the ones before.
                for (int i = elements.Count - 1; i >= 0; i--)
                {
                    SceneElement parent = elements[i].ParentNode;
                    transaction.AddUndoUnit(new DocumentNodeCollectionChangeUndoUnit(SceneViewModel, parent.DocumentNode, parent.Children.IndexOf(elements[i]), elements[i].DocumentNode, null));
                }
                transaction.Commit();
            }
        }
    }
}
