using System.Windows.Input;

namespace BRAVATRO.Shell.AldeTro
{
    /// <summary>The design module's own commands (its main pane handles them): a new document, a template opened.</summary>
    public static class AldeTroCommands
    {
        public static readonly RoutedUICommand NewDocument = new RoutedUICommand("New document", "NewDocument", typeof(AldeTroCommands));

        public static readonly RoutedUICommand OpenTemplate = new RoutedUICommand("Open template", "OpenTemplate", typeof(AldeTroCommands));
    }
}
