/*
 * Pins project items for media and then expands the project pane. With no parameter, every
 * selected element instance is mapped to its project item; otherwise the parameter is taken as one
 * ElementInstance.
 */
using System.Linq;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Organizing;
using BRAVATRO.Shell.Browser;

namespace BRAVATRO.Shell.Commands
{
    public class PinMediaCommand : MediasCommand
    {
        protected override bool CanExecuteOverride(object parameter)
        {
            return true;
        }

        protected override void OnExecute(object parameter)
        {
            var pic = ProjectItemCollection.Current;
            if (parameter == null)
            {
                var list = MediaView.Current.SelectedItems.ToList();
                foreach (var item in list.Select(pic.GetProjectItemByElementInstance))
                {
                    // Selected media with no project item are skipped.
                    if (item != null)
                        item.Pin();
                }
            }
            else
            {
                // this is the command being handled by some other media itme
                var ei = parameter as ElementInstance;
                var pi = pic.GetProjectItemByElementInstance(ei);
                if (pi != null)
                    pi.Pin();
            }
            // The pane is expanded even when nothing was pinned; the step is skipped only when no
            // current pane exists.
            var pane = ProjectPane.Current;
            if (pane != null)
                pane.IsExpanded = true;
        }
    }
}
