/*
 * Base for commands that resize every selected element other than the primary selection from the
 * primary's size, recorded as one undoable edit. A subclass's GetSize picks each new size. Execute
 * writes Width and Height through undo units, then asks the print view model to refresh the
 * selection. CanExecute is re-evaluated on selection changes and needs at least two selected
 * elements.
 */
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public abstract class MatchCommand : SceneCommand
    {
        public MatchCommand(SceneViewModel vm)
            : base(vm)
        {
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

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            return (SceneViewModel.ElementSelectionSet.Count >= 2);
        }

        /// <summary>
        /// Receives the element being changed and the primary's size, and returns that element's
        /// new Width and Height.
        /// </summary>
        protected abstract System.Windows.Size GetSize(Base2DElement element, System.Windows.Size primarySize);

        public override void Execute(object parameter)
        {
            // The primary's size is read once, before any change. Every selected element, the
            // primary included, must be a Base2DElement, because the foreach casts each one.
            Base2DElement first = (SceneViewModel.ElementSelectionSet.PrimarySelection as Base2DElement);
            System.Windows.Size size = new System.Windows.Size(first.Width, first.Height);
            using (SceneEditTransaction trans = SceneViewModel.Document.CreateEditTransaction(UndoDescription))
            {
                foreach (Base2DElement element in SceneViewModel.ElementSelectionSet.Selection)
                {
                    // The reference comparison skips the primary so that it keeps its size.
                    if ((object)element != (object)first)
                    {
                        System.Windows.Size newSize = GetSize(element, size);
                        // Width and Height each get an undo unit holding the old and new value,
                        // even when GetSize leaves one of them unchanged.
                        trans.AddUndoUnit(new Telranix.DesignSurface.PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "Width", element.Width, newSize.Width));
                        trans.AddUndoUnit(new Telranix.DesignSurface.PropertyDictionaryChangeUndoUnit(SceneViewModel, element.DocumentNode, "Height", element.Height, newSize.Height));
                    }
                }
                trans.Commit();
            }
            (SceneViewModel as PrintViewModel).RefreshSelection();
        }

        protected abstract string UndoDescription
        {
            get;
        }
    }
}
