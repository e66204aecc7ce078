/*
 * Opens a print window for one file, several files or prepared photo entries. Each entry point
 * creates a new AQPrinterFactory and asks it for the printer count. When that count is zero or
 * less, it shows a message through the dialog service found by Helper and stops. Otherwise it
 * passes the images to the factory and opens MainWindow on that factory. The two path-based
 * methods show the window without blocking, while the PrintingPhoto overload waits in ShowDialog
 * until the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Print
{
    public class ImagePrinter
    {
        /// <summary>
        /// Both fields are overwritten on every call, so they only ever refer to the most recent
        /// factory and window.
        /// </summary>
        private AQPrinterFactory _printer;
        private MainWindow _prtWnd;
        
        public void PrintImage(string fileName)
        {
            _printer = new AQPrinterFactory();
            if (_printer.GetPrinterCount() <= 0)
            {
                Helper.GetService<IMessageDialogService>().Show(Telranix.MediaExpert.Print.Properties.Resources.PleaseInstallPrinter, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                
                return;
            }
                       

            _printer.AddImages(new string[] {fileName});


            _prtWnd = new MainWindow(_printer);
            _prtWnd.Show();
            
        }

        public void PrintImages(string []fileNames)
        {
            _printer = new AQPrinterFactory();
            if(_printer.GetPrinterCount()<=0)
            {
                Helper.GetService<IMessageDialogService>().Show(Telranix.MediaExpert.Print.Properties.Resources.PleaseInstallPrinter, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                
                return;
            }
                        
            _printer.AddImages(fileNames);


            _prtWnd = new MainWindow(_printer);
            _prtWnd.Show();
        }

        public void PrintImages(PrintingPhoto[]photos)
        {
            _printer = new AQPrinterFactory();
            if (_printer.GetPrinterCount() <= 0)
            {
                Helper.GetService<IMessageDialogService>().Show(Telranix.MediaExpert.Print.Properties.Resources.PleaseInstallPrinter, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                
                return;
            }

            _printer.AddImages(photos);

            _prtWnd = new MainWindow(_printer);
            _prtWnd.ShowDialog();
        }

        /// <summary>
        /// The finalizer only writes a trace line and releases nothing.
        /// </summary>
        ~ImagePrinter()
        {
            System.Console.WriteLine("~ImagePrinter");
        }

    }
}
