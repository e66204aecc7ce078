/*
 * Picks a WPF data template for each item: DecoratorGroup instances get GroupTemplate, and
 * anything else, null included, gets ItemTemplate. Both templates must be assigned before the
 * selector is used.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Editor;

namespace BRAVATRO.Shell.Controls
{
    public sealed class DecoratorTemplateSelector : DataTemplateSelector
    {
        // Public Methods

        #region ()

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return (item is DecoratorGroup) ? GroupTemplate : ItemTemplate;
        }

        #endregion ()

        #region GroupTemplate

        public DataTemplate GroupTemplate { get; set; }

        #endregion GroupTemplate

        #region ItemTemplate

        public DataTemplate ItemTemplate { get; set; }

        #endregion ItemTemplate
    }
}
