using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Controls;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.DesignSurface;
using Telranix.Documents;
using System.Printing;
using System;
using System.Windows.Xps;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    /// <summary>
    /// Command that shows the printer calibration dialog.
    /// </summary>
    public class CalibratePrinterCommand : SceneCommand
    {
        /// <summary>
        /// Constructor that assigns the Scene ViewModel
        /// </summary>
        public CalibratePrinterCommand(SceneViewModel vm)
            : base(vm)
        { }

        /// <summary>
        /// Called to check if the command can execute.  Default is always true.
        /// </summary>
        /// <param name="parameter">User defined parameter built with the command.</param>
        /// <returns>true if the command can execute.</returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Takes the first queue the local server enumerates, not the default queue. Returns null
        /// when there is none. Collation and long-edge duplex are switched on only where the queue
        /// reports support.
        /// </summary>
        private PrintTicket GetPrintTicketFromPrinter()
        {
            PrintQueue PrintQueueObject = null;

            //Query all local and network printers
            LocalPrintServer printServerObject = new LocalPrintServer();
            PrintQueueCollection printQueuesOnLocalServer = printServerObject.GetPrintQueues();
            System.Collections.IEnumerator localQueuesEnum = printQueuesOnLocalServer.GetEnumerator();
            if (localQueuesEnum.MoveNext())
                PrintQueueObject = (PrintQueue)localQueuesEnum.Current;
            else
                return null;

            PrintTicket modifiedPrintTicket = PrintQueueObject.DefaultPrintTicket;
           
            PrintCapabilities capabilities = PrintQueueObject.GetPrintCapabilities();
            if (capabilities.CollationCapability.Contains(Collation.Collated))
                modifiedPrintTicket.Collation = Collation.Collated;
            if (capabilities.DuplexingCapability.Contains(Duplexing.TwoSidedLongEdge))
                modifiedPrintTicket.Duplexing = Duplexing.TwoSidedLongEdge;

            return modifiedPrintTicket;
        }

        /// <summary>
        /// Unlike GetPrintTicketFromPrinter, this uses the server's default queue.
        /// </summary>
        private XpsDocumentWriter GetPrintXpsDocumentWriter()
        {
            // Tell the document what the default printer settings are.
            // Query all local and network printers
            LocalPrintServer printServerObject = new LocalPrintServer();
            PrintQueue PrintQueueObject = printServerObject.DefaultPrintQueue;
            XpsDocumentWriter fixedDocumentWriter = PrintQueue.CreateXpsDocumentWriter(PrintQueueObject);

            return fixedDocumentWriter;
        }

        /// <summary>
        /// Called to execute the command.
        /// </summary>
        /// <param name="parameter">User defined parameter built with the command.</param>
        public override void Execute(object parameter)
        {
            // Expects a PrintPreviewViewModel. These reads sit outside the try, so a different
            // view model fails here.
            Telranix.AldeTro.DesignSurface.ViewModels.PrintSettings printSettings = (SceneViewModel as PrintPreviewViewModel).PrintSettings;
            Telranix.Documents.IDocument doc = (SceneViewModel as PrintPreviewViewModel).Document;
            string jobName = doc.Caption;

            // Any exception from building or showing the dialog is swallowed, and the dialog
            // result is not used.
            try
            {
                CalibrationDialog printDialog = new CalibrationDialog(printSettings);
                bool? bResult = printDialog.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
    }
}
