/*
 * A WPF control, styled by its own template, that works as a modal dialog: the user picks a file,
 * and the result comes back through the Choosed and Closed events. The constructor's paperKind
 * flag decides which view model, taken from the service locator, becomes the DataContext. That
 * choice later decides how a picked file is handled. With a NewDocumentDialogViewModel only the
 * path is stored in FileName. Otherwise the template is fetched through the FileManager, its data
 * is downloaded and converted, and the converted bytes are exposed as StreamSource. Handlers
 * should read FileName or StreamSource in Choosed, since Closed follows straight after.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telranix.Core;
using CommonServiceLocator;
using BRAVATRO.Shell.AldeTro.Converters;
using BRAVATRO.Shell.AldeTro.Models;
using BRAVATRO.Shell.AldeTro.ViewModels;
using System.IO;
using Telranix.MediaExpert.Browser.Commands;
using RelayCommand = Telranix.MediaExpert.Browser.Commands.RelayCommand;
using System.Net;
using BRAVATRO.Shell.Properties;

namespace BRAVATRO.Shell.AldeTro.Views
{
    public class NewDocumentDialog : Control, IModalDialog
    {
        public static readonly DependencyProperty StreamSourceProperty;
        public static readonly DependencyProperty FileNameProperty;
        private FileManager _fileManager;
        static NewDocumentDialog()
        {
            // Both result properties start as null, so a caller can tell an unset result from a
            // filled one.
            StreamSourceProperty = DependencyProperty.Register("StreamSource", typeof(Stream), typeof(NewDocumentDialog), new FrameworkPropertyMetadata(null));
            FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(NewDocumentDialog), new FrameworkPropertyMetadata(null));
            // Makes the control look for a style keyed by its own type instead of using the base
            // Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NewDocumentDialog), new FrameworkPropertyMetadata(typeof(NewDocumentDialog)));
        }

        public NewDocumentDialog(FileManager fileManager, bool paperKind)
        {
            _fileManager = fileManager;
            // The DataContext type chosen here is tested again in HandleChooseCommand to pick the
            // path-only route or the download-and-convert route.
            if (paperKind)
                DataContext = ServiceLocator.Current.GetInstance<NewDocumentDialogViewModel>();
            else
                DataContext = ServiceLocator.Current.GetInstance<OpenTemplateDialogViewModel>();
            CancelCommand = new RelayCommand(HandleCancelCommand);
            ChooseCommand = new RelayCommand(HandleChooseCommand);
        }

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ChooseCommand { get; private set; }

        private void Close()
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation.
            var eventHandler = Closed;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }

        public Stream StreamSource
        {
            get
            {
                return (Stream)GetValue(StreamSourceProperty);
            }
            set
            {
                SetValue(StreamSourceProperty, value);
            }
        }

        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }
            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        private void HandleCancelCommand(object obj)
        {
            Close();
        }

        private void HandleChooseCommand(object obj)
        {
            // The command parameter may carry the file directly. When it is absent or of another
            // type, the view model's CurrentFile is used instead.
            FileSystemListerFile file = obj as FileSystemListerFile;
            if (file == null)
            {
                if (DataContext is NewDocumentDialogViewModel)
                    file = ((NewDocumentDialogViewModel)DataContext).CurrentFile;
                else
                    file = ((OpenTemplateDialogViewModel)DataContext).CurrentFile;
            }
            // With no file from either source the command does nothing and the dialog stays open.
            if (file != null)
            {
                // FileName is set on both routes, so it holds the chosen path even if the template
                // route later fails.
                FileName = file.Path;
                if (DataContext is NewDocumentDialogViewModel)
                {
                    var eventHandler = Choosed;
                    if (eventHandler != null)
                    {
                        eventHandler(this, EventArgs.Empty);
                    }
                    Close();
                }
                else
                {
                    ((OpenTemplateDialogViewModel)DataContext).IsBusy = true;
                    // IsBusy stays true through three nested asynchronous steps: fetching the
                    // file, fetching its data and converting it. Each failure branch clears it
                    // before showing a message.
                    _fileManager.GetFileAsync<FSTemplate>(file.Path, (result) =>
                    {
                        if (result.Error == null)
                        {
                            result.Result.GetDataAsync((res) =>
                            {
                                if (res.Error == null)
                                {
                                    // The downloaded bytes are wrapped in a memory stream that
                                    // becomes the converter's input.
                                    using (var stream = new MemoryStream(res.Result))
                                    {
                                        var converter = new TemplateConverter();
                                        converter.ConvertAsync(_fileManager, stream, false, (data) =>
                                        {
                                            // The converter signals failure with null, and only a
                                            // generic message is shown for it.
                                            if (data != null)
                                            {
                                                ((OpenTemplateDialogViewModel)DataContext).IsBusy = false;
                                                // StreamSource is set before Choosed is raised, so
                                                // handlers can read the converted stream. This
                                                // control never disposes that stream.
                                                var str = new MemoryStream(data);
                                                StreamSource = str;
                                                var eventHandler = Choosed;
                                                if (eventHandler != null)
                                                {
                                                    eventHandler(this, EventArgs.Empty);
                                                }
                                                Close();
                                            }
                                            else
                                            {
                                                ((OpenTemplateDialogViewModel)DataContext).IsBusy = false;
                                                MessageDialog.Show("Error");
                                            }
                                        });
                                    }
                                }
                                else
                                {
                                    var webException = res.Error as WebException;
                                    // A name-resolution failure is treated as a lost connection
                                    // only when the reachability check against the host of the
                                    // configured content URL also fails. Any other error just
                                    // shows its message.
                                    if (webException != null && webException.Status == WebExceptionStatus.NameResolutionFailure &&
                                        !InternetHelper.IsConnectedToInternet(new System.Uri(Telranix.Core.Properties.Settings.Default.ContentUrl).Host, 3000))
                                    {
                                        var md = MessageDialog.Show(Properties.Resources.PP_Connection_Disconnected, Application.Current.MainWindow.Title, MessageBoxButton.OKCancel);
                                        if (md == MessageBoxResult.OK)
                                        {
                                            // OK retries the whole choice with the same parameter,
                                            // starting again from the file fetch while IsBusy is
                                            // still true. Cancel clears the busy state and leaves
                                            // the dialog open.
                                            HandleChooseCommand(obj);
                                        }
                                        else
                                            ((OpenTemplateDialogViewModel)DataContext).IsBusy = false;
                                    }
                                    else
                                    {
                                        ((OpenTemplateDialogViewModel)DataContext).IsBusy = false;
                                        MessageDialog.Show(res.Error.Message);
                                    }
                                }
                            });
                        }
                        else
                        {
                            ((OpenTemplateDialogViewModel)DataContext).IsBusy = false;
                            // A failure to fetch the template file itself ends the attempt and
                            // shows that error's message.
                            MessageDialog.Show(result.Error.Message);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Raised by Close: after Choosed on success, and on its own on cancel.
        /// </summary>
        public event EventHandler Closed;

        public event EventHandler Choosed;
    }
}
