/*
 * Builds a list of the project's items on the UI thread, then writes each one to a JPEG-named file
 * in a new folder on a background STA worker thread. The files are either copied as they are or
 * resized. The accept command must run first: it fills _items, fixes the target size and creates
 * the cancellation token the worker reads. The worker reports progress and the current item back
 * through dependency properties, updated via the dispatcher. With a registered mail client the
 * files are attached to a mail message that is then shown. Otherwise they stay in a desktop folder
 * the user may open. Cancel, or the worker's final dispatcher call, closes the pane through Close,
 * which raises Closed.
 */
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.FileTypes;
using BRAVATRO.Shell.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BRAVATRO.Shell.Browser
{
    [TemplatePart(Name = "PART_ProgressBar", Type = typeof(ProgressBar))]
    [TemplatePart(Name = "PART_CancelButton", Type = typeof(Button))]
    public class EMailPane : Control, IModalDialog
    {
        public static readonly DependencyProperty CurrentMailItemProperty;
        public static readonly DependencyProperty ItemCountProperty;
        public static readonly DependencyProperty IsProcessingProperty;
        public static readonly DependencyProperty WarningMessageProperty;
        public static readonly DependencyProperty ProgressProperty;
        public static readonly DependencyProperty SelectedFormatProperty;
        public static readonly DependencyProperty WarningMessageVisibilityProperty;
        /// <summary>
        /// Created anew on each accept and null before the first one, which is why the cancel
        /// handler checks it before calling Cancel.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Built on the UI thread before the worker starts; after that the worker only reads it.
        /// </summary>
        private List<MailItem> _items;

        /// <summary>
        /// Copied from SelectedFormat at accept time, because the worker thread can't read
        /// dependency properties of this control. A zero width or height means files are copied
        /// instead of resized.
        /// </summary>
        private Size _size;

        /// <summary>
        /// The worker checks this between items, and the final dispatcher callback checks it before
        /// closing.
        /// </summary>
        private CancellationToken _token;

        private Thread _worker;
        
        static EMailPane()
        {
            CurrentMailItemProperty =
                DependencyProperty.Register("CurrentMailItem", typeof(MailItem), typeof(EMailPane),
                                            new UIPropertyMetadata());
            ItemCountProperty =
                DependencyProperty.Register("ItemCount", typeof(int), typeof(EMailPane), new UIPropertyMetadata());
            IsProcessingProperty =
                DependencyProperty.Register("IsProcessing", typeof(bool), typeof(EMailPane),
                                            new UIPropertyMetadata());
            WarningMessageProperty =
                DependencyProperty.Register("WarningMessage", typeof(string), typeof(EMailPane),
                                            new UIPropertyMetadata());
            ProgressProperty =
                DependencyProperty.Register("Progress", typeof(int), typeof(EMailPane), new UIPropertyMetadata());
            SelectedFormatProperty =
                DependencyProperty.Register("SelectedFormat", typeof(SizeFormat), typeof(EMailPane),
                                            new UIPropertyMetadata());
            WarningMessageVisibilityProperty =
                DependencyProperty.Register("WarningMessageVisibility", typeof(Visibility), typeof(EMailPane),
                                            new UIPropertyMetadata(Visibility.Collapsed));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EMailPane),
                                                     new FrameworkPropertyMetadata(typeof(EMailPane)));
           
        }
        public EMailPane()
        {
            AcceptCommand = new RelayCommand(HandleAcceptCommand);
            CancelCommand = new RelayCommand(HandleCancelCommand);
            // The 'as' cast gives null if the resource exists but is not a SizeFormat.
            SelectedFormat = Application.Current.FindResource("Display1024x768SizeFormat") as SizeFormat;
            // Computed once here, so the warning reflects the project items as they were when the
            // pane was created.
            SetWarningMessage();
        }

        public RelayCommand AcceptCommand { get; internal set; }
        public RelayCommand CancelCommand { get; internal set; }

        public MailItem CurrentMailItem
        {
            get { return (MailItem)GetValue(CurrentMailItemProperty); }
            set { SetValue(CurrentMailItemProperty, value); }
        }

        public int ItemCount
        {
            get { return (int)GetValue(ItemCountProperty); }
            set { SetValue(ItemCountProperty, value); }
        }

        public bool IsProcessing
        {
            get { return (bool)GetValue(IsProcessingProperty); }
            set { SetValue(IsProcessingProperty, value); }
        }

        public string WarningMessage
        {
            get { return (string)GetValue(WarningMessageProperty); }
            set { SetValue(WarningMessageProperty, value); }
        }

        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public SizeFormat SelectedFormat
        {
            get { return (SizeFormat)GetValue(SelectedFormatProperty); }
            set { SetValue(SelectedFormatProperty, value); }
        }

        public Visibility WarningMessageVisibility
        {
            get { return (Visibility)GetValue(WarningMessageVisibilityProperty); }
            set { SetValue(WarningMessageVisibilityProperty, value); }
        }

        private static bool IsMailClientFound()
        {
            // Registry.GetValue returns null when the key is absent, and the fallback "none" when
            // the key has no default value.
            var mailClientName = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Clients\Mail", "", "none") as string;

            // A null, blank or "none" value in any letter case counts as no client installed.
            return !string.IsNullOrWhiteSpace(mailClientName) && !"none".Equals(mailClientName, StringComparison.OrdinalIgnoreCase);
        }

        #region IModalDialog Members

        public void Close()
        {
            // IsProcessing is reset before Closed is raised, so handlers see the pane as idle.
            IsProcessing = false;
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        public event EventHandler Closed;

        #endregion

        private void HandleAcceptCommand(object obj)
        {
            // When the trial check returns false nothing happens, and the accept command stays
            // enabled.
            var result = TrialFeatures.Current.BrowseEMail.ApplyOrRegister();

            if (!result)
            {
                return;
            }

            // Disabled so a second accept can't start another worker over the same fields.
            AcceptCommand.IsExecutable = false;

            IsProcessing = true;

            _size = SelectedFormat.Size;

            _items = new List<MailItem>();

            foreach (ProjectItem pi in ProjectItemCollection.Current)
            {
                // Items whose media is missing are skipped, but items without an element instance
                // are kept. SetWarningMessage, by contrast, counts those as not present.
                if (pi.ElementInstance != null && !pi.ElementInstance.MediaSource.IsPresent)
                {
                    continue;
                }

                try
                {

                    // The full bitmap file name is requested for the JPEG file type. An I/O or
                    // access error while building the item drops only that item.
                    var item = new MailItem
                              {
                                  ElementInstance = pi.ElementInstance,
                                  Filename = pi.Filename,
                                  FullBitmapSourceFilename =
                                      pi.GetFullBitmapSourceFilename(
                                          FileTypesService.Current.GetFileType(typeof(JpegFileType))),
                                  Thumbnail = pi.Thumbnail
                              };
                    _items.Add(item);
                }
                catch (IOException)
                {
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
            }

            // Set before the worker starts, so progress can be shown against the total.
            ItemCount = _items.Count();

            _cancellationTokenSource = new CancellationTokenSource();
            _token = _cancellationTokenSource.Token;

            // The UI culture is passed to the worker, so the resource strings it formats use the
            // same language as the UI.
            var cultureInfo = Thread.CurrentThread.CurrentUICulture;
            _worker = new Thread(PrepareEMail);
            _worker.Priority = ThreadPriority.BelowNormal;
            // A background thread doesn't keep the process alive if the application exits mid-run.
            _worker.IsBackground = true;
            _worker.CurrentUICulture = cultureInfo;
            // SetApartmentState must be called before Start, so the order of these two lines
            // matters.
            _worker.SetApartmentState(ApartmentState.STA);
            _worker.Start();
        }

        private void HandleCancelCommand(object obj)
        {
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();
                // The worker checks cancellation only between items and stops on its own,
                // without closing the pane.
            }
            Close();
        }

        private void PrepareEMail()
        {
            // dynamic resolves ApplicationName at run time on whatever type the running
            // application has, without a cast.
            dynamic application = Application.Current;

            var mailClientInstalled = IsMailClientFound();
            
            var message = string.Format(BRAVATRO.Shell.Properties.Resources.WriteYourTextHere, application.ApplicationName);

            var mailMessage = new MapiMailMessage
            {
                Subject = BRAVATRO.Shell.Properties.Resources.WriteYourSubjectHere,
                Body = message,
            };

            // With a client, each run gets a fresh GUID-named subfolder of the e-mail path.
            // Without one, the same desktop folder is used on every run, so files of the same name
            // are overwritten by the copy branch.
            string destinationPath = mailClientInstalled ? AppEnvironment.EMailPath + '\\' + Guid.NewGuid()
                                        : Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + '\\' + BRAVATRO.Shell.Properties.Resources.ResizedPhotos;

            // CreateDirectory does nothing if the folder already exists, so reusing the desktop
            // folder doesn't fail here.
            Directory.CreateDirectory(destinationPath);

            foreach (var item in _items)
            {
                // On cancellation the worker returns without closing the pane, because
                // HandleCancelCommand closes it.
                if (_token.IsCancellationRequested)
                {
                    return;
                }

                // BeginInvoke queues the update without waiting for it. Progress therefore counts
                // items started, including ones later skipped.
                Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          Progress++;
                                                          CurrentMailItem = item;
                                                      }));

                var fullledBitmapSourceFilename = item.FullBitmapSourceFilename;

                if (string.IsNullOrEmpty(fullledBitmapSourceFilename))
                {
                    continue;
                }

                // The element's own file name is preferred; otherwise the project item's path is
                // reduced to its file name.
                var filename = item.ElementInstance != null
                                   ? item.ElementInstance.Filename
                                   : Path.GetFileName(item.Filename);

                if (string.IsNullOrEmpty(filename))
                {
                    filename = "newfile.jpg";
                }

                filename = destinationPath + '\\' + filename;

                filename = FileHelper.ValidateFilename(filename);

                var extension = Path.GetExtension(filename);

                // Forces a .jpg extension: "beach.png" becomes "beach.jpg", and "beach" becomes
                // "beach.jpg".
                filename = string.IsNullOrEmpty(extension) ? filename + ".jpg" : filename.Replace(extension, ".jpg");

                // The copy passes overwrite as true, and an I/O or access error skips only this
                // item.
                if (_size.Width == 0 || _size.Height == 0)
                {
                    try
                    {
                        File.Copy(fullledBitmapSourceFilename, filename , true);
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        continue;
                    }
                }
                else
                {
                    // The file type found here both loads the source and later saves the resized
                    // image. Sources of an unknown type are skipped.
                    var fileType =
                        FileTypesService.Current.GetFileTypeFromFilename(fullledBitmapSourceFilename);
                    if (fileType == null)
                    {
                        continue;
                    }
                    FileTypeArgs fileTypeArgs;
                    try
                    {
                        fileTypeArgs = fileType.Load(fullledBitmapSourceFilename);
                    }
                    catch (NotSupportedException)
                    {
                        continue;
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        continue;
                    }
                    
                    var bitmapSource = fileTypeArgs.BitmapSource;

                    // Produces the reduced image for the size captured at accept time.
                    var thumbnail = BitmapSourceHelper.CreateThumbnail(bitmapSource, _size);

                    try
                    {
                    // OpenOrCreate leaves an existing file intact until the guard has been created
                    // on it. Only then does SetLength(0) clear it. FileShare.None blocks other
                    // access while writing.
                    using (var stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        var guard = FileWriteSafeGuard.Create(filename, stream);
                        // Set only after Save returns, so any exception makes the finally block
                        // roll back instead of commit. The exception then reaches the outer
                        // catches, where an I/O or access error skips the item.
                        var successful = false;
                        try
                        {
                            stream.SetLength(0);
                            fileType.Save(stream, thumbnail);
                            successful = true;
                        }
                        finally
                        {
                            if (successful)
                            {
                                guard.Commit();
                            }
                            else
                            {
                                guard.Rollback(stream);
                            }
                        }
                    }
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        continue;
                    }
                }
                // Only items that were copied or saved reach this line, so skipped items add no
                // attachment.
                if (mailClientInstalled)
                {
                    mailMessage.Files.Add(filename);
                }
            }
            if (mailClientInstalled)
            {
                // Shown from the worker thread; the closing callback below is queued only after
                // this call returns.
                mailMessage.ShowDialog();
            }
            else
            {
                // The no-client prompt is shown on the UI thread, queued through the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var windowMessage = BRAVATRO.Shell.Properties.Resources.NoEMailClientInstalledMessage; 
                    var caption = Application.Current.MainWindow.Title;  

                    var result = MessageDialog.Show(
                       windowMessage,
                       caption, 
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Asterisk, 
                       MessageBoxResult.Yes);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The path is quoted so that a folder name with spaces reaches Explorer as
                        // one argument.
                        System.Diagnostics.Process.Start("explorer.exe", "\"" + destinationPath + "\"");
                    }
                })); 
            }
          
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The pane closes only on normal completion; after a cancel, HandleCancelCommand
                // has already closed it.
                if (!_token.IsCancellationRequested)
                {
                    Close();
                }
            }));
        }

        private void SetWarningMessage()
        {
            var projectItemCount = ProjectItemCollection.Current.Count;
            // Items without an element instance count as not present here. Example: 10 items with
            // 7 present gives the resource text followed by " (7/10).".
            var presentItemCount = ProjectItemCollection.Current.Count(pi => pi.ElementInstance != null && pi.ElementInstance.MediaSource.IsPresent);

            if (presentItemCount == projectItemCount)
            {
                return;
            }

            WarningMessageVisibility = Visibility.Visible;
            WarningMessage = BRAVATRO.Shell.Properties.Resources.NotAllProjectItemsPresent + string.Format(" ({0}/{1}).", presentItemCount, projectItemCount);
        }
    }
}
