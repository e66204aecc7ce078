/*
 * Sets up, once per process, a Unity container shared through the service locator, and provides a
 * control that inserts dropped project items onto a print view. Container setup copies a bundled
 * SQL Server Compact database into local application data and builds an Entity Framework
 * connection string to it. It then registers event, command, document, paper and file services and
 * three named file systems, and the static constructor opens an initial document and makes it
 * active. Each control finds its main pane in its template and, on a drop, inserts the item at the
 * cursor through the pane's view model, waiting on the job service first when the item still has
 * to download. The nested paper store reads paper kinds and localized papers once at construction
 * and answers lookups from memory.
 */
using System;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telranix.Controls;
using Telranix.Controls.Panner;
using Telranix.Core;
using Telranix.Documents;
using Telranix.Documents.Commands;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Editor.Commands;
using RelayCommand = Telranix.Core.RelayCommand;
using Telranix.MediaExpert.Print;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.Views;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using Unity.ServiceLocation;
using BRAVATRO.Shell.Browser;
using BRAVATRO.Shell.AldeTro.Models;
using BRAVATRO.Shell.AldeTro.ViewModels;
using BRAVATRO.Shell.AldeTro.Views;
using BRAVATRO.Shell.Properties;
using MessageBox = BRAVATRO.Shell.MessageDialog;

namespace BRAVATRO.Shell.AldeTro
{
    /// <summary>
    /// The container, locator and opened document are static and shared by every instance, while
    /// the drop state below belongs to each control.
    /// </summary>
    public class AldeTro : Control
    {
        #region Fields

        /// <summary>
        /// Holds the most recent dropped item between the drop and a later job completion, so the
        /// completion handler knows what to insert.
        /// </summary>
        private ProjectItem _item = null;
        private readonly JobService _jobService;
        private MainPane _mainPane = null;
        private MainPaneViewModel _mainPaneViewModel;

        /// <summary>
        /// Artboard position saved when insertion has to wait for a download; HandleJobCompleted
        /// reads it back.
        /// </summary>
        private Point _dropPoint;

        #endregion

        #region Static

        /// <summary>
        /// Runs once per AppDomain, before the first AldeTro is created. The locator provider
        /// is set before anything is resolved through it, so that services resolved here can reach
        /// the same container.
        /// </summary>
        static AldeTro()
        {
            // This comes first because configuring the container also copies the database and
            // builds the file systems that later services rely on.
            var container = ConfigureUnityContainer();

            var locator = new UnityServiceLocator(container);
            ServiceLocator.SetLocatorProvider(() => locator);
            DesignerService ds = new DesignerService(locator);
            container.RegisterInstance(ds);

            // It is resolved after DesignerService is registered, so injection can receive that
            // instance, and registering the result makes later resolutions return this same view
            // model.
            MainPaneViewModel mainPaneVM = locator.GetInstance<MainPaneViewModel>();
            container.RegisterInstance(mainPaneVM);

            IDocumentService ds2 = locator.GetInstance<IDocumentService>();
            // Opening the document and making it active here means a document exists before any
            // control is shown.
            IDocument doc = ds.CreateDocument(86, false);
            ds2.OpenDocument(doc);
            ds2.ActiveDocument = doc;

            // WPF then looks up a default style keyed by this type, and that style must supply the
            // template part named MainPane.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AldeTro), new FrameworkPropertyMetadata(typeof(AldeTro)));

            FontComboBox.PreloadFonts();
        }

        private static string DatabaseFileName
        {
            get
            {
                string databasesFolder = Path.Combine(AppEnvironment.CurrentLocalApplicationDataPath,
                    "AldeTro");
                return Path.Combine(databasesFolder, "AldeTro.sdf");
            }
        }

        private static void CopyDatabaseIfNotExists()
        {
            // The source sits next to the entry executable, and the destination is a per-user
            // folder under local application data.
            string databaseFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
                "AldeTro");
            string destinationFolder = Path.Combine(AppEnvironment.CurrentLocalApplicationDataPath,
                    "AldeTro");

            if (!string.IsNullOrEmpty(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            var source = Path.Combine(databaseFolder, "Data.sdf");
            var destination = Path.Combine(destinationFolder, "AldeTro.sdf");

            // The copy runs when no local file exists or the bundled file is at least as new, so
            // an updated install replaces the local database, while a local file written after the
            // bundled one is kept.
            if (!File.Exists(destination) || File.GetLastWriteTime(source) >= File.GetLastWriteTime(destination))
            {
                try
                {
                    // A failed copy is swallowed, which leaves whatever file was already present,
                    // or none.
                    File.Copy(source, destination, true);
                }
                catch (Exception)
                {
                }
            }
        }

        public static string ConnectionString
        {
            get
            {
                var sqlBuilder = new SqlConnectionStringBuilder();
                sqlBuilder.DataSource = DatabaseFileName;
                sqlBuilder.Password = "<database-password>";
                var sql = sqlBuilder.ToString();

                var efBuilder = new EntityConnectionStringBuilder
                {
                    Provider = "System.Data.SqlServerCe.4.0",
                    ProviderConnectionString = sql,
                    Metadata = @"res://*/Data.csdl|
                            res://*/Data.ssdl|
                            res://*/Data.msl"
                };
                return efBuilder.ToString();
            }

        }

        private static IUnityContainer ConfigureUnityContainer()
        {
            // The database must be in place before the paper store and database file system open
            // connections further down.
            CopyDatabaseIfNotExists();

            var container = new UnityContainer();
            // The container-controlled lifetime makes every resolve of IEventAggregator return one
            // shared aggregator.
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            // Registering the container as an instance lets resolved types ask for
            // IUnityContainer.
            container.RegisterInstance<IUnityContainer>(container);

            var fileManager = new FileManager();
            container.RegisterInstance(fileManager);

            DbTextField.FileManager = fileManager; // used to set the datasource properly for nested textfields

            var commandService = new CommandService();
            container.RegisterInstance<ICommandService>(commandService);

            var documentService = new DocumentService(commandService);
            container.RegisterInstance<IDocumentService>(documentService);
            // One DocumentService instance answers for both the document service and the view
            // service.
            container.RegisterInstance<IViewService>(documentService);

            var connectionString = ConnectionString;

            // When the paper store cannot be built, the message is shown and setup continues with
            // no IPaperService registered.
            try
            {
                var paperService = new FiltredPaperStore(connectionString);
                container.RegisterInstance<IPaperService>(paperService);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
            }

			// Each file system is added to the shared FileManager under a name: database, bravatro
			// and package.
			var fileSystem = new DatabaseFileSystem(connectionString, true);
			fileManager.AddFileSystem(fileSystem, "database");

			var bravatroFileSystem = new BravatroFileSystem();
			fileManager.AddFileSystem(bravatroFileSystem, "bravatro");

			var packageFileSystem = new PackageFileSystem(documentService);
			fileManager.AddFileSystem(packageFileSystem, "package");

            // view models

            container.RegisterType<NewDocumentDialogViewModel>();
            // With no lifetime manager these view models are transient, so each resolve creates a
            // new one.
            container.RegisterType<OpenTemplateDialogViewModel>();
            container.RegisterType<PropertiesToolPaneViewModel>();

            return container;
        }

        #endregion

		public MainPane GetMainPane()
		{
			// This is null until OnApplyTemplate has found the MainPane part.
			return _mainPane;
		}

        #region Object overrides

        public AldeTro()
        {
            this.AddMediaFromDropCommand = new RelayCommand(this.HandleAddMediaFromDropCommand);
            // The job service is captured once, at construction.
            this._jobService = JobService.Current;
            this.IsVisibleChanged += AldeTro_IsVisibleChanged;
        }

        void AldeTro_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _mainPane = GetTemplateChild("MainPane") as MainPane;
            if (_mainPane != null)
            {
                // The view model is whatever the pane's DataContext holds; it stays null when the
                // part is missing or bound to another type.
                _mainPaneViewModel = _mainPane.DataContext as MainPaneViewModel;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Nothing happens without a current item or view model, and only NotSupportedException is
        /// reported, as a file that cannot be opened.
        /// </summary>
        private void DoInsert(Point point)
        {
            if (_item == null)
                return;
            try
            {
                if (_mainPaneViewModel != null)
                {
                    _mainPaneViewModel.DoInsert(_item, point);
                }
            }
            catch (NotSupportedException)
            {
                MessageBox.Show(
                    BRAVATRO.Shell.Properties.Resources.FileCannotBeOpened,
                    Application.Current.MainWindow.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK);
            }
        }

        private void HandleAddMediaFromDropCommand(object obj)
        {
            // The command parameter must be DragEventArgs or null; a null parameter simply
            // returns.
            DragEventArgs e = (DragEventArgs)obj;
            if (e == null)
                return;

            // Drops are handled only while the active view is a PrintView and are ignored
            // otherwise.
            if(_mainPaneViewModel.ActiveView is PrintView)
            {
            var panvm = _mainPaneViewModel.ActiveView as PrintView;
            // The position comes from the screen cursor rather than the drag arguments and is
            // mapped into the artboard content's coordinates.
            Win32Point pt = MouseHelper.CursorPos;
            Point position = new Point(pt.X, pt.Y);

            position = (panvm.Artboard.Content as UIElement).PointFromScreen(position);

            // _item is overwritten even when the data is absent or of another type and the result
            // is null.
            _item = e.Data.GetData("ProjectItem") as ProjectItem;

            if (_item == null)
                return;

            // A drop is refused only when there is neither a local file nor an element instance.
            if (!File.Exists(_item.Filename) && _item.ElementInstance == null)
            {
                MessageBox.Show(
                        BRAVATRO.Shell.Properties.Resources.PP_NonLocalFile,
                        Application.Current.MainWindow.Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.OK);
                return;
            }

            var element = _item.ElementInstance;
            // With no element instance the file exists locally, so it is inserted at once.
            if (element == null)
            {
                DoInsert(position);
                return;
            }

            if (!_item.IsDownloaded)
            {
                _dropPoint = position;
                // The handlers are subscribed before Download is called, so a completion raised
                // during the call is still seen.
                _jobService.JobCompleted += HandleJobCompleted;
                _jobService.JobCancelled += HandleJobCancelled;

                _item.Download();
            }
            else
            {
                DoInsert(position);
            }

            }
        }

        /// <summary>
        /// A cancelled job removes both handlers, and the item is not inserted.
        /// </summary>
        void HandleJobCancelled(object sender, JobCancelledEventArgs e)
        {
            _jobService.JobCancelled -= HandleJobCancelled;
            _jobService.JobCompleted -= HandleJobCompleted;
        }

        void HandleJobCompleted(object sender, JobCompletedEventArgs e)
        {
            if (_item == null)
                return;

            var element = e.Job.ElementInstance;
            // Completions from other jobs are ignored by comparing the job element's Id text with
            // the item's Uri, and the handlers stay subscribed until a match.
            if (_item.Uri != element.Id.ToString())
                return;

            _jobService.JobCompleted -= HandleJobCompleted;
            _jobService.JobCancelled -= HandleJobCancelled;

            DoInsert(_dropPoint);
        }

        #endregion

        #region Properties

        public RelayCommand AddMediaFromDropCommand
        {
            get;
            private set;
        }

        public static readonly DependencyProperty BitmapSourceProperty =
          DependencyProperty.Register("BitmapSource", typeof(BitmapSource),
          typeof(AldeTro), new UIPropertyMetadata());

        public BitmapSource BitmapSource
        {
            get { return (BitmapSource)GetValue(BitmapSourceProperty); }
            set { SetValue(BitmapSourceProperty, value); }
        }

        #endregion


        /// <summary>
        /// Holds a snapshot taken at construction; later database changes do not reach these
        /// collections.
        /// </summary>
        public class FiltredPaperStore : IPaperService
        {

            #region Fields

            private ObservableCollection<DbPaperKind> _paperKinds = new ObservableCollection<DbPaperKind>();
            private ObservableCollection<DbPaper> _papers = new ObservableCollection<DbPaper>();
			private DataEntities _ctx;

            #endregion Fields

            #region Methods

            /// <summary>
            /// For example, "fr-CA" becomes "fr"; when that name has no Locales row, the "en" row
            /// is used instead.
            /// </summary>
            private int GetLocaleId()
            {
                // Get the neutral culture name.
                string culture = CultureInfo.CurrentUICulture.Name;
                if (culture.Contains('-'))
                    culture = culture.Substring(0, culture.IndexOf('-'));

                var locale = _ctx.Locales.FirstOrDefault(l => l.Name == culture);

                // If no current culture, use en which is our default language
                if (locale == null)
                    locale = _ctx.Locales.FirstOrDefault(l => l.Name == "en");

                return locale.Id;
            }

            public FiltredPaperStore(string connectionString = null)
            {
                // A null or empty string uses the default DataEntities constructor.
                _ctx = string.IsNullOrEmpty(connectionString) ? new DataEntities() : new DataEntities(connectionString);

                foreach (Telranix.AldeTro.Data.PaperKind paper_kind in this._ctx.PaperKinds)
                {
                    this._paperKinds.Add(new DbPaperKind(paper_kind, false));
                }

				// The locale is resolved once, so a later UI culture change does not affect the
				// papers already built.
				int idLocle = GetLocaleId();

                foreach (Telranix.AldeTro.Data.Paper paper in this._ctx.Papers)
                {
					// The paper with Id 226 is skipped, so GetPaper(226) returns null even though
					// the row exists.
					if (paper.Id != 226)
					{
						this._papers.Add(new DbPaper(paper, idLocle));
					}
                }

            }

			public DbPaperKind GetPaperKind(int id)
			{
				// This is a linear scan that returns the first match, or null when none exists.
				return _paperKinds.Where(pk => pk.Id == id).FirstOrDefault();
			}

			public ReadOnlyObservableCollection<DbPaperKind> PaperKinds
			{
				// Each get returns a new read-only wrapper over the same collection, so callers
				// cannot change it.
				get { return new ReadOnlyObservableCollection<DbPaperKind>(_paperKinds); }
			}

			public DbPaper GetPaper(int id)
			{
				return _papers.Where(pk => pk.Id == id).FirstOrDefault();
			}

			public ReadOnlyObservableCollection<DbPaper> Papers
			{
				get
				{
					return new ReadOnlyObservableCollection<DbPaper>(_papers);
				}
			}
			#endregion Methods
		}
	}
}
