using System.Windows.Input;
using System.Windows.Media;

namespace BRAVATRO.Shell.AldeTro
{
    /// <summary>A command of the design module's tool bar (align, order): the routed command with its picture and
    /// description.</summary>
    public class AldeTroCommand
    {
        public AldeTroCommand(RoutedUICommand command) { Command = command; }

        public RoutedUICommand Command { get; private set; }

        public string Name { get { return Command.Text; } }

        public Brush Thumbnail { get; set; }

        public string Description { get; set; }
    }
}
