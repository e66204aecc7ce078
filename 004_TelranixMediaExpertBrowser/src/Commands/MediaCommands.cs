using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Browser.Properties;
using System.Linq;
using Telranix.MediaExpert.Browser.Helpers;

using Telranix.MediaExpert.Browser.Controls;

namespace Telranix.MediaExpert.Browser.Commands
{
    /// <summary>
    /// Rotates each selected medium by passing -90 to its Rotate method; RotateRightCommand is the
    /// same with +90.
    /// </summary>
    public class RotateLeftCommand : MediasCommand
    {
        /// <summary>
        /// Permet de vérifier si l'on a l'execution de la commande est permise.
        /// </summary>
        /// <param name="parameter">un parametre optionnel</param>
        /// <returns>Retourne une valeur booléenne indiquant si oui ou non l'execution de la commande est permise.</returns>
        protected override bool CanExecuteOverride(object parameter)
        {
            bool enabledThroughBase = base.CanExecuteOverride(parameter);
            if (enabledThroughBase)
            {
                // All returns true on an empty selection, so with nothing selected the command is
                // enabled whenever the base class allows it.
                return MediaView.SelectedItems.All(e => e.CanRotate);
            }

            return false;
        }

        protected override void OnExecute(object parameter)
        {
            var selectedMedia = MediaView.SelectedItems;
            foreach (var currentMedium in selectedMedia)
            {
                // Each medium is rotated on its own; one failing Rotate call stops the loop and
                // leaves later items unrotated.
                currentMedium.Rotate(-90);
            }
        }
    }

    public class RotateRightCommand : MediasCommand
    {


        /// <summary>
        /// Permet de vérifier si l'on a l'execution de la commande est permise.
        /// </summary>
        /// <param name="parameter">un parametre optionnel</param>
        /// <returns>Retourne une valeur booléenne indiquant si oui ou non l'execution de la commande est permise.</returns>
        protected override bool CanExecuteOverride(object parameter)
        {
            bool enabledThroughBase = base.CanExecuteOverride(parameter);
            if (enabledThroughBase)
            {
                return MediaView.SelectedItems.All(e => e.CanRotate);
            }

            return false;
        }

        protected override void OnExecute(object parameter)
        {
            var selectedMedia = MediaView.SelectedItems;
            foreach (var currentMedium in selectedMedia)
            {
                currentMedium.Rotate(90);
            }
        }
    }

    /// <summary>
    /// Clears the selection; its enabled state comes from the base class alone.
    /// </summary>
    public class UnselectAllCommand : MediasCommand
    {
        protected override void OnExecute(object parameter)
        {
            MediaView.UnSelectAll();
        }
    }
}
