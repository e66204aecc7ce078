/*
 * Builds the view model of the print preview: print settings from the document and the paper and
 * file services, and two commands registered by name on the command service. Disposal reverses
 * that registration, removing a name only while the service still maps it to this instance's
 * command, then disposes each command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface.Commands;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// The view model of the print preview: the document and how it is to be printed.
    /// </summary>
    public class PrintPreviewViewModel : SceneViewModel
    {
        public PrintPreviewViewModel(PrintDocument document, DesignerContext designerContext)
            : base(document, designerContext)
        {
            // The services are cast with as, so one that is missing or of another type reaches
            // PrintSettings as null.
            PrintSettings = new PrintSettings(document, designerContext.GetService(typeof(IPaperService)) as IPaperService, designerContext.GetService(typeof(FileManager)) as FileManager);
            _commands.Add("Print", new PrintCommand(this));
            _commands.Add("CalibratePrinter", new CalibratePrinterCommand(this));
            if (CommandService != null)
            {
                foreach (KeyValuePair<string, ICommand> command in _commands)
                    CommandService.AddCommand(command.Key, command.Value);
            }
        }

        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        protected override void DisposeManagedResources()
        {
            foreach (KeyValuePair<string, ICommand> command in _commands)
            {
                // A name that now maps to another command is left alone. Each command must
                // implement IDisposable, or the cast below throws.
                if (CommandService != null && CommandService.GetCommand(command.Key) == command.Value)
                    CommandService.RemoveCommand(command.Key);
                ((IDisposable)command.Value).Dispose();
            }
            base.DisposeManagedResources();
        }

        public PrintSettings PrintSettings { get; private set; }

        public new PrintDocument Document
        {
            get { return base.Document as PrintDocument; }
        }
    }
}
