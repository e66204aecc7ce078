/*
 * Chooses the WPF DataTemplate for each item in a file lister. Directories get DirectoryTemplate,
 * other lister entries are classified by matching their Path against the filters on
 * MainPaneViewModel, and any other item falls back to the base selector. The six template
 * properties are plain settable properties, and any one left unset makes its category return null.
 */
using System.Windows.Controls;
using System.Windows;
using Telranix.Core;
using Telranix.Controls;
using BRAVATRO.Shell.AldeTro.ViewModels;

namespace BRAVATRO.Shell.AldeTro.Models
{
    public class FileSystemDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate DirectoryTemplate
        {
            get;
            set;
        }

        public System.Windows.DataTemplate FileTemplate
        {
            get;
            set;
        }

        public System.Windows.DataTemplate ClipartTemplate
        {
            get;
            set;
        }

        public System.Windows.DataTemplate ImageTemplate
        {
            get;
            set;
        }

        public System.Windows.DataTemplate PaperKindTemplate
        {
            get;
            set;
        }

        public System.Windows.DataTemplate TemplateTemplate
        {
            get;
            set;
        }


        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Directories are tested first, so they never reach the path filters below.
            if (item is IListerDirectory)
            {
                return DirectoryTemplate;
            }
            if (item is IListerEntry)
            {
                string path = ((IListerEntry)item).Path;
                // The filters are tried in a fixed order and the first match wins, so a path
                // matching both the clipart and image filters gets ClipartTemplate. A path
                // matching none of them gets FileTemplate.
                if (MainPaneViewModel.ClipartFilter.IsMatch(path))
                {
                    return ClipartTemplate;
                }
                if (MainPaneViewModel.ImageFilter.IsMatch(path))
                {
                    return ImageTemplate;
                }
                if (MainPaneViewModel.TemplateFilter.IsMatch(path))
                {
                    return TemplateTemplate;
                }
                if (MainPaneViewModel.PaperKindFilter.IsMatch(path))
                {
                    return PaperKindTemplate;
                }
                return FileTemplate;
            }
            return base.SelectTemplate(item, container);
        }


    }
}
