/*
 * Exports the print view model's document to an XPS file and then opens that file. Execute asks
 * the document to build a fixed document asynchronously. The callback either warns about an error
 * or picks a path, from a save dialog or a temp name. It then writes the pages at three times
 * their size and starts the file.
 */
using System;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface;
using Telranix.AldeTro.DesignSurface.ViewModels;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;
using System.Printing;
using System.Windows.Documents;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

namespace Telranix.AldeTro.DesignSurface.Commands
{
    public class SaveXpsCommand : SceneCommand
    {
        /// <summary>
        /// Set at construction: true prompts the user for a path, false writes to a generated temp
        /// path without asking.
        /// </summary>
        private bool _showSaveFileDialog;

        public SaveXpsCommand(SceneViewModel vm, bool showSaveFileDialog) : base(vm)
        {
            _showSaveFileDialog = showSaveFileDialog;
        }

        public override bool CanExecute(object parameter)
        {
            // Always enabled; no selection or document state is checked.
            return true;
        }

        public override void Execute(object parameter)
        {
            // The caption is read before the callback so the warning box can use it as its title.
            var caption = (SceneViewModel as PrintViewModel).Document.Caption;
            try
            {
                var doc = (SceneViewModel as PrintViewModel).Document;
                
                doc.GenerateFixedDocumentAsync((fd, error) =>
                {
                    if (error != null)
                    {
                        // Whatever button closes the box, nothing more runs in this callback, so
                        // no file is written.
                        if (System.Windows.MessageBox.Show(StringTable.PrintCommand_MissingFiles, caption, MessageBoxButton.OK, MessageBoxImage.Warning) == MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    else
                    {
                        string path = null;
                        if (_showSaveFileDialog)
                        {
                            var dialog = new SaveFileDialog();
                            dialog.Filter = StringTable.Filter_Xps;
                            // If the dialog is cancelled, path stays null and the write below is
                            // skipped.
                            if (dialog.ShowDialog().Value)
                            {
                                path = dialog.FileName;
                            }
                        }
                        else
                        {
                            // Swaps the .tmp text for .xps, so tmp1A2B.tmp becomes tmp1A2B.xps and
                            // the writer creates that new name.
                            path = System.IO.Path.GetTempFileName().Replace(".tmp", ".xps");
                        }

                        if (!string.IsNullOrEmpty(path))
                        {
                            using (XpsDocument xdoc = new XpsDocument(path, FileAccess.Write))
                            {
                                XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(xdoc);
                                DocumentPaginator paginator = fd.DocumentPaginator;
                                // Triples both page dimensions before writing; an 816x1056 page
                                // becomes 2448x3168 device-independent units.
                                paginator.PageSize = new Size(paginator.PageSize.Width * 3, paginator.PageSize.Height * 3);
                                writer.Write(paginator);
                            }


                            Process myProc = new Process();
                            // Starting a process on the document path hands it to the handler
                            // registered for .xps files.
                            myProc.StartInfo = new ProcessStartInfo(path);
                            myProc.Start();
                        }
                    }
                });
            }
            catch (Exception e)
            {
                // Any exception caught here is shown as its bare message, with no title or icon.
                System.Windows.MessageBox.Show(e.Message);
            }


        }
    }

}
