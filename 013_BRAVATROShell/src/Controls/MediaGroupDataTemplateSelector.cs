using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Organizing;

namespace BRAVATRO.Shell.Controls
{
    /// <summary>
    /// Used to display the media groups in the browser. The media groups can be simple generic media groups
    /// or they can be rating or folder groups.
    /// </summary>
    public class MediaGroupDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Picks a resource template by the group's mapping type. Resources are looked up from the
        /// container, so the keys must be reachable from there, and FindResource throws if a key is
        /// missing.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;

            if (element != null)
            {
                // are we working with a media group?
                if (item is MediaGroup)
                {
                    MediaGroup group = item as MediaGroup;

                    // is this a rating group?
                    if (group.GroupMapping is RatingGroupMapping)
                    {
                        return element.FindResource("RatingGroupTemplate") as DataTemplate;
                    }

                    // is this a folder group?
                    else if (group.GroupMapping is FolderGroupMapping)
                    {
                        return element.FindResource("FolderGroupTemplate") as DataTemplate;
                    }

                    // is this a date group?
                    else if (group.GroupMapping is DateGroupMapping)
                    {
                        return element.FindResource("DateGroupTemplate") as DataTemplate;
                    }

                    // is this a person group?
                    else if (group.GroupMapping is PersonGroupMapping)
                    {
                        return element.FindResource("PersonGroupTemplate") as DataTemplate;
                    }

                    // is this a keyword group?
                    else if (group.GroupMapping is KeywordGroupMapping)
                    {
                        // This key is the mapping name, unlike the "...Template" keys used for the
                        // other groups.
                        return element.FindResource("KeywordGroupTemplate") as DataTemplate;
                    }

                    // return the default data template.
                    return element.FindResource("GenericGroupTemplate") as DataTemplate;
                }
            }

            // Returns null for items that are not media groups or when the container is not a
            // FrameworkElement, which leaves the default template choice.
            return null;
        }
    }
}
