/*
 * Minimal modal pane whose only command, ApplyCommand, raises Closed; it holds no state and does
 * nothing else.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser.Commands;

namespace BRAVATRO.Shell.Browser
{
    public class FileRetrieveFromOnlinePane : Control, IModalDialog
    {
        static FileRetrieveFromOnlinePane()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileRetrieveFromOnlinePane), new FrameworkPropertyMetadata(typeof(FileRetrieveFromOnlinePane)));
        }

        public FileRetrieveFromOnlinePane()
        {
            ApplyCommand = new RelayCommand(HandleApplyCommand);
        }

        private void HandleApplyCommand(object obj)
        {
            Close();
        }

        /// <summary>
        /// Raises Closed only when a handler is attached; with no subscribers the call has no
        /// effect.
        /// </summary>
        private void Close()
        {
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        public RelayCommand ApplyCommand { get; private set; }

        public event EventHandler Closed;
    }
}
