/*
 * Deletes the selected media after a Yes/No confirmation, enabled only when every selected item
 * can be deleted.
 */
using System.Linq;
using System.Windows;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Properties;
using Telranix.MediaExpert.Browser.Helpers;


namespace Telranix.MediaExpert.Browser.Commands
{
    public class DeleteCommand : MediasCommand
    {
        #region Protected Methods

        /// <summary>
        /// Enabled only if each selected media's source allows deletion and is present, and none is
        /// read-only; an empty selection passes All here but is rejected by the base check.
        /// </summary>
        protected override bool CanExecuteOverride(object parameter)
        {
            if (MediaView == null)
                return false;

            var selectedMedias = MediaView.SelectedItems;        
            var enable = selectedMedias.All(e => e.MediaSource.CanDelete && e.MediaSource.IsPresent);

            // disable if one of medias is read-only.
            if (selectedMedias.Any(e => e.IsReadOnly))
            {
                enable = false;
            }

            return base.CanExecuteOverride(parameter) && enable;
        }

        protected override void OnExecute(object parameter)
        {
            var msg = Resources.DeleteMediaConfirm;
            var result = Helper.GetService<IMessageDialogService>().Show(msg, Application.Current.MainWindow.Title, MessageBoxButton.YesNo,
                                    MessageBoxImage.Question, MessageBoxResult.OK);
            // Only an explicit No stops the deletion; any other result returned by the dialog
            // service lets it proceed.
            if (result == MessageBoxResult.No)
                return;

            // The selection is read again after the dialog rather than reused from
            // CanExecuteOverride.
            var selectedMedias = MediaView.SelectedItems;        

            foreach (var media in selectedMedias)
            {
                media.Delete();
            }
        }

        #endregion
    }
}
