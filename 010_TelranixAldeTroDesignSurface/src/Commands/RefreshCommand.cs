using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// This command is used to refresh the media in the designSurface
    /// </summary>
    public class RefreshCommand : SceneCommand
    {
        /// <summary>
        /// Constructor that assigns the Scene ViewModel
        /// </summary>
        public RefreshCommand(SceneViewModel vm)
            : base(vm)
        {

        }

        #region Command Members

        /// <summary>
        /// Called to check if the command can execute.  Default is always true.
        /// </summary>
        /// <param name="parameter">User defined parameter built with the command.</param>
        /// <returns>true if the command can execute.</returns>
        public override bool CanExecute(object parameter)
        {
            // Always enabled, even when there is nothing to refresh.
            return true;
        }

        /// <summary>
        /// Called to execute the command.
        /// </summary>
        /// <param name="parameter">User defined parameter built with the command.</param>
        public override void Execute(object parameter)
        {
            // Walks every descendant of the active insertion point, not just the selection. Only
            // images and metafiles reload and other elements are left alone.
            foreach (SceneElement element in SceneViewModel.ActiveSceneInsertionPoint.GetDescendants())
            {
                if (element is ImageElement)
                    ((ImageElement)element).Refresh();
                else if (element is MetafileElement)
                    ((MetafileElement)element).Refresh();
            }
        }

        #endregion
    }
}
