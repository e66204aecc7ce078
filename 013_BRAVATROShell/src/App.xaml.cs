using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using BRAVATRO.Shell.Controls;
using BRAVATRO.Shell.Interop;
using SnapImport;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.LeadToolEffects;

namespace BRAVATRO.Shell
{
    /// <summary>The program's start: holds the shared commands and services that the windows find by key
    /// (App.xaml), reads the licence state, starts the tray service and opens <see cref="MainWindow"/>.</summary>
    public partial class App : Application
    {
        public string ApplicationName { get { return "BRAVATRO"; } }

        public string ApplicationLongName { get { return "BRAVATRO"; } }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Unregistered, the program runs as a trial: the serial-number dialog offers to register or to go
            // on with the trial, whose features then count their uses (TrialFeatures).
            bool? isRegistered = ReadIsRegistered();
            TrialFeatures.IsTrial = isRegistered != true;
            if (isRegistered == false)
            {
                if (new SerialNumberDialog().ShowDialog() != true)
                {
                    Shutdown();
                    return;
                }

                TrialFeatures.IsTrial = ReadIsRegistered() != true;
            }

            DispatcherUnhandledException += HandleDispatcherUnhandledException;
            LeadToolRegistration.RegisterFileTypes(FileTypesService.Current);
            TrayService.Start();
            var window = new MainWindow { Title = ApplicationLongName };
            // The file sources index the files of every type the editor reads; the scanners match the extension's
            // case, so each is listed in lower and upper case. Set once the window exists (the service's volume
            // monitor hooks the application's main window) and before it loads (which starts the sources).
            MediaSourcesService.Current.FileExtensions = new ObservableCollection<Extension>(FileTypesService.Current.FileTypesDictionary.Keys
                .SelectMany(k => new[] { k.ToLowerInvariant(), k.ToUpperInvariant() }).Distinct().Select(k => new Extension { FileExtension = k }));
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
        }

        private static void HandleDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            BRAVATRO.Shell.MainWindow.WriteExceptionToLog(e.Exception);
        }

        /// <summary>The licence state kept by the serial manager; null when its library is not installed.</summary>
        private static bool? ReadIsRegistered()
        {
            try
            {
                SNInfo sni = SnapMapping.GetSNI();
                return sni.SNError == 0 && sni.SNState == SNState.Valid && sni.InstallMode == InstallMode.Registered;
            }
            catch (DllNotFoundException)
            {
                return null;
            }
            catch (EntryPointNotFoundException)
            {
                return null;
            }
        }
    }
}
