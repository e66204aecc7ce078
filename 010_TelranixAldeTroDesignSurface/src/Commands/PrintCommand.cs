using System;
using System.Printing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Xps;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Prints the document with the settings of the print preview on the chosen printer, the
    /// sheets moved by the printer's calibration: the front sides, then, for a two-sided document,
    /// the back sides as a second job (after the user turned the sheets over when duplexing is
    /// manual).
    /// </summary>
    public class PrintCommand : SceneCommand
    {
        public PrintCommand(PrintPreviewViewModel vm)
            : base(vm)
        {
        }

        private PrintSettings Settings
        {
            get { return ((PrintPreviewViewModel)SceneViewModel).PrintSettings; }
        }

        public override bool CanExecute(object parameter)
        {
            return Settings.CurrentPrintQueue != null;
        }

        public override void Execute(object parameter)
        {
            PrintSettings settings = Settings;
            PrintQueue queue = settings.CurrentPrintQueue;
            PrintTicket ticket = settings.GetPrintTicket();
            ticket.CopyCount = settings.CopyCount;
            ticket.Collation = settings.IsCollated ? Collation.Collated : Collation.Uncollated;
            PrintQueueCalibration calibration = PrintSettings.GetCalibration(queue.FullName);
            Transform transform = calibration.GetTransform(calibration.RenderedMargin.Top);
            PrintSide(queue, ticket, PaperSide.Front, transform, () =>
            {
                if (!settings.IsDocumentTwoSided)
                    return;
                if (settings.Duplexing == DuplexMode.TwoSidedManual && MessageBox.Show(StringTable.PrintCommand_SecondSide, ((PrintPreviewViewModel)SceneViewModel).Document.Caption, MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                    return;
                PrintSide(queue, ticket, PaperSide.Back, transform, null);
            });
        }

        /// <summary>
        /// Prints the sheets of one side once their pictures are loaded; nothing is printed when
        /// some file is missing (the loader has told the user).
        /// </summary>
        private void PrintSide(PrintQueue queue, PrintTicket ticket, PaperSide side, Transform transform, Action next)
        {
            Settings.GetFixedDocumentAsync(side, (document, error) =>
            {
                if (error != null)
                    return;
                XpsDocumentWriter writer = PrintQueue.CreateXpsDocumentWriter(queue);
                writer.Write(document, ticket);
                if (next != null)
                    next();
            }, true, transform);
        }
    }
}
