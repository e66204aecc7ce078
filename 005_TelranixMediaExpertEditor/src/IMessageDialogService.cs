using System.Windows;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Abstraction of the message box services
    /// </summary>
    public interface IMessageDialogService
    {
        /// <summary>
        /// Displays a message box that has a message and that returns a result.
        /// </summary>
        MessageBoxResult Show(string messageText, string messageTitle = "", MessageBoxButton messageButtons = MessageBoxButton.OK, MessageBoxImage messageIcon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.OK);
    }
}
