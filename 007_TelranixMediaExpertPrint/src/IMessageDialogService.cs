using System.Windows;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// The message box service the print window shows its messages through; the shell registers it
    /// as an application resource under this interface's name.
    /// </summary>
    public interface IMessageDialogService
    {
        MessageBoxResult Show(string messageText, string messageTitle = "", MessageBoxButton messageButtons = MessageBoxButton.OK, MessageBoxImage messageIcon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.OK);
    }
}
