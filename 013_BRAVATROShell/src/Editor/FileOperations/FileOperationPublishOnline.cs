/*
 * Publishes the project item behind the current editor document by handing it to the
 * "PublishMediaCommand" application resource. It has no property pane, since a null control type
 * is passed, and Enable follows whether the current document maps to a project item.
 */
using System.Windows;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Editor;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.Properties;

namespace BRAVATRO.Shell.Editor.FileOperations
{
	public class FileOperationPublishOnline : BaseFileOperation
	{
		public FileOperationPublishOnline()
            : base(null, "PublishOnlineIcon")
        {
            Name = Resources.ShareOnline1;
            Enable = true;
        }

		/// <summary>
		/// Closes the other panes, then quietly does nothing if there is no matching item or the
		/// command resource is absent or not a BaseCommand.
		/// </summary>
		public override void Invoke()
		{
			base.Invoke();

			var item = ProjectItemCollection.Current.GetProjectItemByDocument(EditorContext.Current.Document);
			if (item == null) return;

			var cmd = Application.Current.TryFindResource("PublishMediaCommand") as BaseCommand;
			if (cmd == null) return;

			cmd.Execute(item);
		}

        public override void UpdateIsEnabled()
        {
            var item = ProjectItemCollection.Current.GetProjectItemByDocument(EditorContext.Current.Document);
            Enable = item != null;
        }
    }
}
