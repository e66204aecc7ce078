/*
 * Puts message boxes behind a service; only the text is required, and the defaults give an OK-only
 * box without an icon.
 */
using System.Windows;

namespace Telranix.MediaExpert.Browser
{
	public interface IMessageDialogService
	{
		MessageBoxResult Show(string messageText, string messageTitle = "", MessageBoxButton messageButtons = MessageBoxButton.OK, MessageBoxImage messageIcon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.OK);
	}
}
