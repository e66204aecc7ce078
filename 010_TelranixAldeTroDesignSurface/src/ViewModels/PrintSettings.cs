/*
 * Holds the print options for one PrintDocument and turns that document into WPF fixed pages for
 * printing or preview. The constructor collects the online local and connected print queues,
 * selects the first paper whose kind matches the document, and selects the default queue.
 * Selecting a queue reads its capabilities into the supported flags, the copy limit and the
 * imageable area, which the UI binds to through PropertyChanged. GetFixedDocument asks the current
 * paper for a page count and builds each sheet with GetFixedPage, which copies, positions, rotates
 * and clips every zone, then adds trim and crop marks. GetPrintTicket and SetPrintTicket translate
 * between these settings and a System.Printing ticket, and per-printer calibrations live in a
 * static map shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.Core;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.DesignSurface.Models;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// Every settable property raises PropertyChanged only when its value really changes, and it
    /// also raises the names of computed properties that depend on it.
    /// </summary>
    public class PrintSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The document being printed. Its PaperKind, its orientation and the zones under the first
        /// child of RootNode drive page size, page count and layout.
        /// </summary>
        private readonly PrintDocument _document;
        private readonly IPaperService _paperService;
        private readonly FileManager _fileManager;
        public FileManager FileManager
        {
            get { return _fileManager; }
        }

        /// <summary>
        /// Calibrations keyed by a printer's full name. The map is static, so every PrintSettings
        /// instance reads and writes the same entries.
        /// </summary>
        private static Dictionary<string, PrintQueueCalibration> _calibrations = new Dictionary<string, PrintQueueCalibration>();
        /// <summary>
        /// Returns the stored calibration if there is one. Otherwise it creates one that carries
        /// the printer name, stores it and returns it, so later calls for the same name get that
        /// same object.
        /// </summary>
        public static PrintQueueCalibration GetCalibration(string fullName)
        {
            PrintQueueCalibration result;
            if (!_calibrations.TryGetValue(fullName, out result))
            {
                result = new PrintQueueCalibration() { PrinterFullName = fullName };
                _calibrations.Add(fullName, result);
            }
            return result;
        }

        /// <summary>
        /// Adds or replaces the entry. The ContainsKey check avoids the duplicate-key exception
        /// that Dictionary.Add throws.
        /// </summary>
        public static void SetCalibration(string fullName, PrintQueueCalibration calibration)
        {
            if (_calibrations.ContainsKey(fullName))
            {
                _calibrations[fullName] = calibration;
            }
            else
            {
                _calibrations.Add(fullName, calibration);
            }
        }

        /// <summary>
        /// Removing a name that is not present does nothing, because Dictionary.Remove just returns
        /// false.
        /// </summary>
        public static void RemoveCalibration(string fullName)
        {
            _calibrations.Remove(fullName);
        }

        private ObservableCollection<DbPaper> _compatiblePapers;
        private ObservableCollection<PrintQueue> _printQueues;
        private PrintQueue _currentPrintQueue;
        private bool _isCollationSupported;
        private bool _isDuplexSupported;
        private bool _isBorderlessSupported;

        #region Paper Printing

        private AsyncLoader _loader = new AsyncLoader();
        /// <summary>
        /// Starting limit only. It is replaced by the printer's MaxCopyCount, or by 1, once a queue
        /// is selected.
        /// </summary>
        private int _maxCopyCount = 9999;
        private Rect _pageImageableArea;
        private bool _showImageableArea;
        private int _copyCount = 1;
        private bool _isBorderless;
        private DuplexMode _duplexing;

        private DbPaper _currentPaper;
        private double _opacity;
        /// <summary>
        /// Display strings for the duplex choices. A third entry, for automatic two-sided printing,
        /// is present only while IsDuplexSupported is true.
        /// </summary>
        private ObservableCollection<string> _duplexModes = new ObservableCollection<string>();
        private bool _inkSavings;
        private bool _mirrorPrinting;
        private int _pageCopies;
        private int _maxPageCopies;
        private int _startIndex;
        private int _maxStartIndex;
        private bool _isCollated;
        private bool _isBleed;
        private bool _printCropMarks;
        private bool _printTrimMarks;

        #endregion

        public PrintSettings(PrintDocument document, IPaperService paperService, FileManager fileManager)
        {
            _document = document;
            _paperService = paperService;
            _fileManager = fileManager;

            // These two entries are always offered. IsDuplexSupported appends or removes the
            // automatic one.
            _duplexModes.Add(StringTable.DuplexMode_OneSided);
            _duplexModes.Add(StringTable.DuplexMode_TwoSidedManual);
         
            // Only papers of the document's own paper kind are offered.
            this._compatiblePapers = new ObservableCollection<DbPaper>(_paperService.Papers.Where(p => p.PaperKindId == document.PaperKind.Id));
            this._printQueues = new ObservableCollection<PrintQueue>();
            var server = new PrintServer();
            // Both local and connected queues are enumerated. Offline queues are skipped so they
            // never appear in PrintQueues.
            var allQueues = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            foreach (var queue in allQueues)
            {
                if (!queue.IsOffline)
                {
                    this._printQueues.Add(queue);
                }
            }

            // Going through the setter also fills MaxStartIndex and MirrorPrinting from the chosen
            // paper.
            CurrentPaper = _compatiblePapers.First();
            var defaultPrintQueue = LocalPrintServer.GetDefaultPrintQueue();
            // Queues are matched by FullName. If the default queue was offline, the result is
            // null; since the field is already null, the setter sees no change and no capabilities
            // are read.
            CurrentPrintQueue = PrintQueues.Where(p => p.FullName == defaultPrintQueue.FullName).FirstOrDefault();

            // PageCopies starts at 1, and 99 is the upper bound offered to the UI.
            PageCopies = 1;
            MaxPageCopies = 99;

            // Full opacity. InkSavings can later switch this to half.
            Opacity = 1.0;

            IsBleed = true;
        }

        #region Paper Printing

        public int MaxCopyCount
        {
            get { return _maxCopyCount; }
            set
            {
                if (_maxCopyCount != value)
                {
                    _maxCopyCount = value;
                    // Lowering the maximum first clamps CopyCount. For example, CopyCount 5 with a
                    // new maximum of 1 becomes 1, which also refreshes IsCollationEnabled.
                    CopyCount = Math.Min(CopyCount, MaxCopyCount);
                    OnPropertyChanged("MaxCopyCount");
                    // IsCopyCountVisible is computed from this value, so its change is raised here
                    // as well.
                    OnPropertyChanged("IsCopyCountVisible");
                }
            }
        }

        public bool IsCopyCountVisible
        {
            get { return MaxCopyCount > 1; }
        }

        public bool IsCollationSupported
        {
            get { return _isCollationSupported; }
            set
            {
                if (_isCollationSupported != value)
                {
                    _isCollationSupported = value;
                    OnPropertyChanged("IsCollationSupported");
                    OnPropertyChanged("IsCollationVisible");
                }
            }
        }

        /// <summary>
        /// IsBorderlessVisible simply mirrors this flag, so both names are raised.
        /// </summary>
        public bool IsBorderlessSupported
        {
            get { return _isBorderlessSupported; }
            set
            {
                if (_isBorderlessSupported != value)
                {
                    _isBorderlessSupported = value;
                    OnPropertyChanged("IsBorderlessSupported");
                    OnPropertyChanged("IsBorderlessVisible");
                }
            }
        }

        /// <summary>
        /// Collation is shown only when more than one copy is possible and the printer offers both
        /// collated and uncollated output.
        /// </summary>
        public bool IsCollationVisible
        {
            get { return IsCopyCountVisible && IsCollationSupported; }
        }

        /// <summary>
        /// Collation only matters with several copies, so it is enabled once CopyCount exceeds 1.
        /// </summary>
        public bool IsCollationEnabled
        {
            get { return CopyCount > 1; }
        }

        public bool IsDuplexSupported
        {
            get { return _isDuplexSupported; }
            set
            {
                if (_isDuplexSupported != value)
                {
                    _isDuplexSupported = value;
                    // When duplex support is lost, automatic two-sided is demoted to manual. This
                    // keeps the selected mode one that the printer can carry out.
                    if (!_isDuplexSupported && Duplexing == DuplexMode.TwoSidedAuto)
                    {
                        Duplexing = DuplexMode.TwoSidedManual;
                    }
                    OnPropertyChanged("IsDuplexSupported");
                    if (_isDuplexSupported)
                    {
                        // The count checks make adding and removing the third, automatic entry
                        // idempotent. Repeated toggles never add it twice or remove one of the two
                        // fixed entries.
                        if (DuplexModes.Count == 2)
                        {
                            DuplexModes.Add(StringTable.DuplexMode_TwoSidedAuto);
                        }
                    }
                    else
                    {
                        if (DuplexModes.Count == 3)
                        {
                            DuplexModes.RemoveAt(2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any zone node under the document's first child is marked as a back side and
        /// has at least one child. An empty back side does not make the document two-sided.
        /// </summary>
        public bool IsDocumentTwoSided
        {
            get
            {                
                foreach (ZoneDocumentNode node in _document.RootNode.Children[0].Children)
                {
                    if (node.IsBackSide && node.Children.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsPaperTwoSided
        {
            get { return CurrentPaper.IsDoubleSided; }
        }

        /// <summary>
        /// Whether duplex options are shown depends only on the document content, not on the paper
        /// or the printer.
        /// </summary>
        public bool IsDuplexingVisible
        {            
            get { return IsDocumentTwoSided; }
        }

        public bool IsBorderlessVisible
        {
            get { return IsBorderlessSupported; }
        }

        /// <summary>
        /// This setter does not clamp the value. Only MaxCopyCount's setter lowers CopyCount.
        /// </summary>
        public int CopyCount
        {
            get { return _copyCount; }
            set
            {
                if (_copyCount != value)
                {
                    _copyCount = value;
                    OnPropertyChanged("CopyCount");
                    OnPropertyChanged("IsCollationEnabled");
                }
            }
        }

        /// <summary>
        /// Also changed indirectly by IsDuplexSupported and SetPrintTicket. GetPrintTicket turns
        /// only TwoSidedAuto into real printer duplexing.
        /// </summary>
        public DuplexMode Duplexing
        {
            get { return _duplexing; }
            set
            {
                if (_duplexing != value)
                {
                    _duplexing = value;
                    OnPropertyChanged("Duplexing");
                }
            }
        }

        public bool IsBorderless
        {
            get { return _isBorderless; }
            set
            {
                if (_isBorderless != value)
                {
                    _isBorderless = value;
                    OnPropertyChanged("IsBorderless");
                }                
            }
        }

        /// <summary>
        /// Runs after every change of CurrentPrintQueue and pushes the new queue's capabilities
        /// into the settable flags. Each of those setters raises its own notifications and adjusts
        /// dependent values, such as clamping CopyCount or trimming DuplexModes.
        /// </summary>
        private void OnCurrentPrintQueueChanged()
        {
            PrintCapabilities capabilities = _currentPrintQueue.GetPrintCapabilities();


            // Collation counts as supported only if both collated and uncollated output are
            // listed. Duplex counts as supported if either long-edge or short-edge two-sided
            // printing is listed.
            IsCollationSupported = capabilities.CollationCapability.Contains(Collation.Collated) && capabilities.CollationCapability.Contains(Collation.Uncollated);
            IsDuplexSupported = capabilities.DuplexingCapability.Contains(System.Printing.Duplexing.TwoSidedLongEdge) || capabilities.DuplexingCapability.Contains(System.Printing.Duplexing.TwoSidedShortEdge);
            // A printer that reports no copy maximum gets 1, which hides the copy count control.
            MaxCopyCount = capabilities.MaxCopyCount.HasValue ? capabilities.MaxCopyCount.Value : 1;
            IsBorderlessSupported = capabilities.PageBorderlessCapability.Contains(PageBorderless.Borderless);
            // Copies the imageable area's origin and extent into a Rect. GetFixedPage cuts this
            // Rect out of its red margin overlay.
            PageImageableArea = new Rect(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight, capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);

            var colorModes = capabilities.OutputColorCapability.Count;
            var outputQualities = capabilities.OutputQualityCapability.Count;
            var pageOrders = capabilities.PageOrderCapability.Count;
            var resolutions = capabilities.PageResolutionCapability.Count;
            var scalingFactor = capabilities.PageScalingFactorRange;
        }

        /// <summary>
        /// Every read wraps the same backing list in a new read-only view. Bindings still see
        /// changes to the list, but callers cannot modify it through this property.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PrintQueue> PrintQueues
        {
            get { return new System.Collections.ObjectModel.ReadOnlyObservableCollection<PrintQueue>(_printQueues); }
        }

        public PrintQueue CurrentPrintQueue
        {
            get { return _currentPrintQueue; }
            set
            {
                if (_currentPrintQueue != value)
                {
                    _currentPrintQueue = value;
                    OnPropertyChanged("CurrentPrintQueue");
                    // The queue change is announced before its capabilities are read. Handlers of
                    // this notification therefore still see the previous printer's supported
                    // flags.
                    OnCurrentPrintQueueChanged();
                }
            }
        }

        public bool IsBleedVisible
        {
            // Reads the field directly, so CurrentPaper must already be set.
            get { return _currentPaper.CanBleed; }
        }

        public bool IsStartIndexVisible
        {
            // MaxStartIndex is ZonesPerPage - 1, so this control appears only for papers with at
            // least three zones per page. For example, two zones give a MaxStartIndex of 1, which
            // keeps the control hidden.
            get { return MaxStartIndex > 1; }
        }

        public bool IsPageCopiesVisible
        {
            get { return true; }
        }

        public bool ShowImageableArea
        {
            get { return _showImageableArea; }
            set
            {
                if (_showImageableArea != value)
                {
                    _showImageableArea = value;
                    OnPropertyChanged("ShowImageableArea");
                }                
            }
        }

        public Rect PageImageableArea
        {
            get { return _pageImageableArea; }
            set
            {
                if (_pageImageableArea != value)
                {
                    _pageImageableArea = value;
                    OnPropertyChanged("PageImageableArea");
                }
            }
        }

        public bool IsMirrorPrintingVisible
        {
            get { return true; }
        }

        /// <summary>
        /// As with PrintQueues, each read returns a new read-only view over the same filtered list.
        /// </summary>
        public ReadOnlyObservableCollection<DbPaper> Papers
        {
            get { return new ReadOnlyObservableCollection<DbPaper>(_compatiblePapers); }
        }

        public DbPaper CurrentPaper
        {
            get { return _currentPaper; }
            set
            {
                if (_currentPaper != value)
                {
                    _currentPaper = value;
                    OnPropertyChanged("CurrentPaper");
                    // The start index ranges over the zones on one sheet; a paper with 10 zones
                    // per page gives 9. StartIndex itself is not clamped here.
                    MaxStartIndex = _currentPaper.ZonesPerPage - 1;
                    // Mirroring is reset to the paper's own setting every time the paper changes,
                    // replacing any earlier choice.
                    MirrorPrinting = _currentPaper.IsMirrored;
                    // Bound views are told to re-read these computed properties after a paper
                    // change.
                    OnPropertyChanged("IsBleedVisible");                    
                    OnPropertyChanged("IsDuplexingVisible");
                    OnPropertyChanged("IsStartIndexVisible");
                }
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                if (_opacity != value)
                {
                    _opacity = value;
                    OnPropertyChanged("Opacity");
                }
            }
        }

        public bool InkSavings
        {
            get { return _inkSavings; }
            set
            {
                if (_inkSavings != value)
                {
                    _inkSavings = value;
                    // Sets the page opacity to 0.5 or back to 1.0 by writing the field directly,
                    // so no Opacity notification is raised. GetFixedPage still reads the new value
                    // when it builds pages.
                    _opacity = _inkSavings ? 0.5 : 1.0;
                    OnPropertyChanged("InkSavings");                    
                }                
            }
        }

        public bool MirrorPrinting
        {
            get { return _mirrorPrinting; }
            set
            {
                if (_mirrorPrinting != value)
                {
                    _mirrorPrinting = value;
                    OnPropertyChanged("MirrorPrinting");                    
                }
            }
        }

        /// <summary>
        /// Passed together with StartIndex and the paper side to the paper's GetPageCount and
        /// GetPageLayout.
        /// </summary>
        public int PageCopies
        {
            get { return _pageCopies; }
            set
            {
                if (_pageCopies != value)
                {
                    _pageCopies = value;
                    OnPropertyChanged("PageCopies");
                }
            }
        }

        public int MaxPageCopies
        {
            get { return _maxPageCopies; }
            set
            {
                if (_maxPageCopies != value)
                {
                    _maxPageCopies = value;
                    OnPropertyChanged("MaxPageCopies");
                }
            }
        }

        /// <summary>
        /// Passed to the paper's page-count and layout methods. The UI limit for this value is
        /// MaxStartIndex.
        /// </summary>
        public int StartIndex
        {
            get { return _startIndex; }
            set
            {
                if (_startIndex != value)
                {
                    _startIndex = value;
                    OnPropertyChanged("StartIndex");
                }
            }
        }

        public int MaxStartIndex
        {
            get { return _maxStartIndex; }
            set
            {
                if (_maxStartIndex != value)
                {
                    _maxStartIndex = value;
                    OnPropertyChanged("MaxStartIndex");
                }
            }
        }

        public bool IsCollated
        {
            get { return _isCollated; }
            set
            {
                if (_isCollated != value)
                {
                    _isCollated = value;
                    OnPropertyChanged("IsCollated");
                }
            }
        }

        /// <summary>
        /// In GetFixedPage this decides which of the two masks clips each zone and which one is
        /// kept in the zone element's Tag.
        /// </summary>
        public bool IsBleed
        {
            get { return _isBleed; }
            set
            {
                if (_isBleed != value)
                {
                    _isBleed = value;
                    OnPropertyChanged("IsBleed");
                }
            }
        }

        /// <summary>
        /// Crop marks are always built by GetFixedPage. This flag only decides whether they are
        /// collapsed.
        /// </summary>
        public bool PrintCropMarks
        {
            get { return _printCropMarks; }
            set
            {
                if (_printCropMarks != value)
                {
                    _printCropMarks = value;
                    OnPropertyChanged("PrintCropMarks");
                }
            }
        }

        /// <summary>
        /// Trim marks are always built as well. When this flag is false they are only collapsed.
        /// </summary>
        public bool PrintTrimMarks
        {
            get { return _printTrimMarks; }
            set
            {
                if (_printTrimMarks != value)
                {
                    _printTrimMarks = value;
                    OnPropertyChanged("PrintTrimMarks");
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass property names as string literals, so renaming a property also means
        /// updating every string that names it.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Converts the paper's stored size through the document's paper kind into the units used
        /// to size each FixedPage.
        /// </summary>
        public Size GetPageSize()
        {            
            return _document.PaperKind.ConvertSize(CurrentPaper.Size);
        }

        public int GetPageCount(PaperSide side)
        {
            // The count comes from the paper for the current start index and page copies.
            int result = CurrentPaper.GetPageCount(StartIndex, PageCopies, side);
            if (side == PaperSide.Back && !IsDocumentTwoSided)
            {
                // For the back side of a document with no back-side content, the count is halved
                // by integer division. For example, 5 becomes 2.
                result /= 2;
            }
            return result;
        }

        public ObservableCollection<string> DuplexModes
        {
            get { return _duplexModes; }
        }

        /// <summary>
        /// Copies a ticket's values into these settings, each one only if the ticket specifies it.
        /// Duplex is mapped loosely: a one-sided ticket only demotes automatic to manual, and a
        /// two-sided ticket only promotes one-sided to automatic. A manual two-sided choice
        /// therefore survives either ticket.
        /// </summary>
        public void SetPrintTicket(PrintTicket ticket)
        {            
            if (ticket.CopyCount != null)
            {
                CopyCount = ticket.CopyCount.Value;
            }
            if (ticket.Collation != null)
            {
                IsCollated = ticket.Collation.Value == Collation.Collated;
            }
            if (ticket.PageBorderless != null)
            {
                IsBorderless = ticket.PageBorderless.Value == PageBorderless.Borderless;
            }
            if (ticket.Duplexing != null)
            {
                if (ticket.Duplexing.Value == System.Printing.Duplexing.OneSided)
                {
                    if (Duplexing == DuplexMode.TwoSidedAuto)
                    {
                        Duplexing = DuplexMode.TwoSidedManual;
                    }
                }
                else if (ticket.Duplexing.Value == System.Printing.Duplexing.TwoSidedLongEdge || ticket.Duplexing.Value == System.Printing.Duplexing.TwoSidedShortEdge)
                {
                    if (Duplexing == DuplexMode.OneSided)
                    {
                        Duplexing = DuplexMode.TwoSidedAuto;
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the queue's default ticket and overrides only what the printer can vary.
        /// Duplexing is written only if the printer offers one-sided and at least one two-sided
        /// mode. Automatic duplex prefers long edge, and manual two-sided is sent as one-sided.
        /// Borderless is written only when supported, and scaling is set to 100 whenever a scaling
        /// range exists.
        /// </summary>
        public PrintTicket GetPrintTicket()
        {
            var ticket = CurrentPrintQueue.DefaultPrintTicket;            
            var capabilities = CurrentPrintQueue.GetPrintCapabilities();
            var isDuplexingLongEdgeSupported = capabilities.DuplexingCapability.Contains(System.Printing.Duplexing.TwoSidedLongEdge);
            if (capabilities.DuplexingCapability.Contains(System.Printing.Duplexing.OneSided) && (isDuplexingLongEdgeSupported || capabilities.DuplexingCapability.Contains(System.Printing.Duplexing.TwoSidedShortEdge)))
            {
                ticket.Duplexing = Duplexing == DuplexMode.TwoSidedAuto
                    ? (isDuplexingLongEdgeSupported ? System.Printing.Duplexing.TwoSidedLongEdge : System.Printing.Duplexing.TwoSidedShortEdge)
                    : System.Printing.Duplexing.OneSided;
            }
            if (capabilities.PageBorderlessCapability.Contains(PageBorderless.Borderless))
            {
                ticket.PageBorderless = IsBorderless ? PageBorderless.Borderless : PageBorderless.None;       
            }
            if (capabilities.PageScalingFactorRange != null)
            {
                ticket.PageScalingFactor = 100;
            }
            return ticket;
        }

        /// <summary>
        /// Builds one sheet: it sizes a FixedPage to the paper and optionally mirrors it. Then, for
        /// every layout item of the requested page and side, it copies that zone's content,
        /// positions and rotates it inside a container, and clips it for bleed or crop. Afterwards
        /// it adds trim and crop marks for each zone index used, plus a hidden overlay over the
        /// non-imageable margins.
        /// </summary>
        public FixedPage GetFixedPage(int pageNumber, PaperSide side, IDocumentLoader loader, bool whiteBackgroundFix = true)
        {
            // With a horizontal origin of 0.5, the flip applied below mirrors the page around its
            // own vertical centre line, so the page stays in place instead of moving off to the
            // left.
            var fixedPage = new FixedPage
            {
                Opacity = Opacity,
                RenderTransformOrigin = new Point(0.5, 0.0),
            };
            if (MirrorPrinting)
            {
                fixedPage.RenderTransform = new ScaleTransform(-1.0, 1.0);
            }

            var paperSize = GetPageSize();
            fixedPage.Width = paperSize.Width;
            fixedPage.Height = paperSize.Height;     

            var paper = CurrentPaper;
            var zoneCount = _document.PaperKind.ZoneCount;
            var zonesPerPage = paper.ZonesPerPage;
           
            int startIndex = StartIndex;
            int pageCopies = PageCopies;
            var orientation = _document.PaperOrientation;
            var document = _document.RootNode.Children[0];
            var isBleed = _isBleed;
            var zones = _document.PaperKind.GetZones();
            var pageLayout = CurrentPaper.GetPageLayout(pageNumber, startIndex, pageCopies, side);
            List<int> placements = new List<int>();
            var placementMap = new Dictionary<int, FrameworkElement>();
            int z = 0;
            // A nearly transparent image rectangle is placed first. Setting z to 1 makes trim
            // marks go in above it but below all zone content; without the background, z stays 0.
            if (whiteBackgroundFix)
            {
                var bg = new System.Windows.Shapes.Rectangle() { Width = fixedPage.Width, Height = fixedPage.Height, Opacity = 0.05 };
                bg.Fill = new ImageBrush(new BitmapImage(Telranix.Core.UriHelper.MakePackUri("Images/white.jpg" , typeof(PrintSettings).Assembly)));
                fixedPage.Children.Add(bg);
                z = 1;
            }

            // Each layout item places one zone at one location, and a zone index can appear in
            // several items. placements records each distinct index once for the marks pass below.
            foreach (var pageLayoutItem in pageLayout.Items)
            {
                var zone = zones[pageLayoutItem.ZoneIndex];
                if (!placements.Contains(pageLayoutItem.ZoneIndex))
                {
                    placements.Add(pageLayoutItem.ZoneIndex);
                }

                // The zone size includes its bleed, so the bleed width and height are subtracted
                // to get the trimmed size. For example, a width of 90 with a bleed width of 6
                // gives 84.
                var zoneSize = zone.Size;
                zoneSize.Width -= zone.Bleed.Width();
                zoneSize.Height -= zone.Bleed.Height();
                var bleed = zone.Bleed;

                // Writing the zone out with XamlWriter and parsing it back with XamlReader creates
                // new objects. The page content is therefore separate from the document's own
                // nodes.
                var xaml = XamlWriter.Save(document.Children[pageLayoutItem.ZoneIndex]);

                var zoneRect = new Rect(pageLayoutItem.Location, zoneSize);
                // The container covers the trimmed rectangle grown by the bleed, so content can
                // reach past the trim line.
                var clipRect = zoneRect.Inflate(bleed);

                var rotation = zone.GetRotation(orientation);

                var container = new ContainerDocumentNode();
                container.RenderTransform.TranslateX = clipRect.X;
                container.RenderTransform.TranslateY = clipRect.Y;
                container.Width = clipRect.Width;
                container.Height = clipRect.Height;

                var bounds = pageLayoutItem.MaxBleed;

                // For rotated zones, the bleed and the layout item's maximum bleed are turned into
                // the content's own frame. The container also gets an extra shift by clipRect's
                // width, height or both to go with its rotation. Any other value leaves all three
                // unchanged.
                switch (rotation)
                {
                    case RotateType.Deg90:
                        bleed = bleed.RotateLeft();
                        bounds = bounds.RotateLeft();
                        container.RenderTransform.TranslateX += clipRect.Width;
                        container.RenderTransform.Rotation = 90;
                        break;
                    case RotateType.Deg270:
                        bleed = bleed.RotateRight();
                        bounds = bounds.RotateRight();
                        container.RenderTransform.TranslateY += clipRect.Height;
                        container.RenderTransform.Rotation = -90;
                        break;
                    case RotateType.Deg180:
                        bleed = bleed.Rotate180();
                        bounds = bounds.Rotate180();
                        container.RenderTransform.TranslateX += clipRect.Width;
                        container.RenderTransform.TranslateY += clipRect.Height;
                        container.RenderTransform.Rotation = 180;
                        break;
                }
                var inner = XamlReader.Parse(xaml) as ZoneDocumentNode;

                container.Children.Add(inner);

                Geometry borderMask = null;
                Geometry cropMask = null;
                var rect2 = new Rect(0.0, 0.0, inner.Width, inner.Height);
                // Despite its name, this is true when the zone's bleed is not close to the layout
                // item's maximum bleed. In that case the border mask is widened by the difference,
                // bounds minus bleed.
                var areRectsClose = !bleed.IsClose(bounds);

                if (inner.BleedAreaMask != null)
                {
                    var borderMask2 = inner.BleedAreaMask.CloneCurrentValue();
                  

                    if (areRectsClose)
                    {
                        // Under GeometryGroup's default even-odd fill, the two nested rectangles
                        // cancel each other inside the mask's bounds. What remains is the mask
                        // itself plus a ring out to the wider bleed.
                        var group = new GeometryGroup();
                        {
                            group.Children.Add(borderMask2);

                            var subGroup = new GeometryGroup();
                            {
                                subGroup.Children.Add(new RectangleGeometry() { Rect = borderMask2.Bounds });
                                subGroup.Children.Add(new RectangleGeometry() { Rect = borderMask2.Bounds.Inflate(bounds.Subtract(bleed)) });
                            }
                            group.Children.Add(subGroup);
                        }
                        borderMask = group;
                    }
                    else
                    {
                        borderMask = borderMask2;
                    }
                }
                else if (areRectsClose)
                {
                    // With no custom bleed mask, the border clip is the zone rectangle grown by
                    // the extra bleed. When the two bleeds match, it is just the zone rectangle.
                    borderMask = new RectangleGeometry() { Rect = rect2.Inflate(bounds.Subtract(bleed)) };
                }
                else
                {
                    borderMask = new RectangleGeometry() { Rect = rect2 };
                }

                // With no crop mask, the crop clip is the zone rectangle inflated by the opposite
                // of its bleed.
                cropMask = inner.CropMask != null ? inner.CropMask.CloneCurrentValue() : new RectangleGeometry() { Rect = rect2.Inflate(bleed.Opposite())};

                // The code relies on the converted container being a Canvas whose first child is
                // the zone content.
                var page = container.ConvertToUIElement(loader) as Canvas;
                // With bleed on, the content is clipped to the border mask and the crop mask is
                // stored in Tag. With bleed off the two swap, so the mask not in use still travels
                // with the element.
                if (isBleed)
                {
                    page.Children[0].Clip = borderMask;
                    (page.Children[0] as FrameworkElement).Tag = cropMask;
                }
                else
                {
                    page.Children[0].Clip = cropMask;
                    (page.Children[0] as FrameworkElement).Tag = borderMask;
                }
                fixedPage.Children.Add(page);
            }
            var zoneCollection = _document.PaperKind.GetZones();
            // Marks are drawn once per distinct zone index rather than once per layout item. They
            // cover every position the paper defines for that zone, whether filled on this sheet
            // or not.
            foreach (var placement in placements)
            {
                var zonePlacement = paper.GetZonePlacement(placement);

                var zoneSize = zoneCollection[placement].Size;
                zoneSize.Width -= zoneCollection[placement].Bleed.Width();
                zoneSize.Height -= zoneCollection[placement].Bleed.Height();

                // A grid placement gets one set of marks spanning all its rows and columns,
                // including the spacing. Any other placement gets a set at its base location and
                // one at each offset.
                if (zonePlacement.IsGrid)
                {
                    var startLocation = paper.GetZoneLocation(placement, 0);
                    var horizontalSpacing = _document.PaperKind.ConvertLength(zonePlacement.ColumnSpacing.Value);
                    var verticalSpacing = _document.PaperKind.ConvertLength(zonePlacement.RowSpacing.Value);

                    if (zoneCollection[placement].Side == PaperSide.Front)
                    {
                        // Front-side grids move the origin for item 0 left by (columns - 1) times
                        // (zone width + spacing). For example, 3 columns of width 50 with spacing
                        // 5 shift it by 110.
                        startLocation.X -= ( zoneSize.Width + horizontalSpacing) * (zonePlacement.Columns.Value - 1);
                    }

                    var trimMarks = CreateTrimMarks(startLocation, zoneSize, zonePlacement.Rows.Value, zonePlacement.Columns.Value, verticalSpacing, horizontalSpacing);
                    var cropMarks = CreateCropMarks(startLocation, zoneSize, zoneCollection[placement].CropMask, zonePlacement.Rows.Value, zonePlacement.Columns.Value, verticalSpacing, horizontalSpacing);
                    // Trim marks are inserted at z, beneath the zone content, and crop marks are
                    // appended on top. Both are always added and only collapsed when turned off,
                    // so the page's child list has the same shape either way.
                    fixedPage.Children.Insert(z, trimMarks);
                    fixedPage.Children.Add(cropMarks);
                    if (!PrintTrimMarks)
                    {
                        trimMarks.Visibility = Visibility.Collapsed;
                    }
                    if (!PrintCropMarks)
                    {
                        cropMarks.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // One item for the base location plus one for each offset.
                    var itemCount = 1 + zonePlacement.Offsets.Count;
                    for (int i = 0; i < itemCount; i++)
                    {
                        var location = paper.GetZoneLocation(placement, i);
                        var trimMarks = CreateTrimMarks(location, zoneSize);
                        var cropMarks = CreateCropMarks(location, zoneSize, zoneCollection[placement].CropMask);
                        fixedPage.Children.Insert(z, trimMarks);
                        fixedPage.Children.Add(cropMarks);
                        if (!PrintTrimMarks)
                        {
                            trimMarks.Visibility = Visibility.Collapsed;
                        }
                        if (!PrintCropMarks)
                        {
                            cropMarks.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }

            // A half-transparent red rectangle covers the whole page. Its clip combines the page
            // rectangle with PageImageableArea under even-odd fill, which cuts the imageable area
            // out and leaves only the unprintable margins red. It is added collapsed, so it stays
            // hidden unless something makes it visible.
            var imageableArea = new System.Windows.Shapes.Rectangle();
            imageableArea.Fill = new SolidColorBrush(Color.FromArgb(128, 255, 0, 0));
            imageableArea.Width = paperSize.Width;
            imageableArea.Height = paperSize.Height;
            var imageableClip = new GeometryGroup();
            {
                imageableClip.Children.Add(new RectangleGeometry(new Rect(0.0, 0.0, paperSize.Width, paperSize.Height)));
                imageableClip.Children.Add(new RectangleGeometry(PageImageableArea));
            }
            imageableArea.Clip = imageableClip;
            fixedPage.Children.Add(imageableArea);
            imageableArea.Visibility = Visibility.Collapsed;

            return fixedPage;
        }

        /// <summary>
        /// Builds every page for one side in order and lays each one out at its own size. Resources
        /// are left to the loader that is passed in.
        /// </summary>
        public FixedDocument GetFixedDocument(PaperSide side, IDocumentLoader loader, bool whiteBackgroundFix = true)
        {
            int pageCount = GetPageCount(side);

            var result = new FixedDocument();
            for (int i = 0; i < pageCount; i++)
            {
                var fixedPage = GetFixedPage(i, side, loader, whiteBackgroundFix);
                var size = new Size(fixedPage.Width, fixedPage.Height);
                fixedPage.Measure(size);
                fixedPage.Arrange(new Rect(new Point(), size));
                fixedPage.UpdateLayout();
                var pageContent = new PageContent() { Child = fixedPage };
                result.Pages.Add(pageContent);
            }
            return result;
        }

        /// <summary>
        /// Builds the pages synchronously with a FixedDocumentLoader and then starts LoadAsync.
        /// When loading finishes, each page is laid out again and the optional transform is applied
        /// to every PageContent, with its origin at the top-left, before the callback runs.
        /// </summary>
        public void GetFixedDocumentAsync(PaperSide side, Action<FixedDocument, Exception> callback, bool showErrors = true, Transform transform = null, bool whiteBackgroundFix = true)
        {
            var loader = new FixedDocumentLoader(_fileManager, showErrors);
            var result = GetFixedDocument(side, loader, whiteBackgroundFix);
            loader.LoadAsync((_) =>
            {
                foreach (var pageContent in result.Pages)
                {
                    var fixedPage = pageContent.Child;
                    var size = new Size(fixedPage.Width, fixedPage.Height);
                    fixedPage.Measure(size);
                    fixedPage.Arrange(new Rect(new Point(), size));
                    fixedPage.UpdateLayout();
                    if (transform != null)
                    {
                        pageContent.RenderTransformOrigin = new Point();
                        pageContent.RenderTransform = transform;
                    }
                }
                // The loader reports a bool. On false the callback receives a new parameterless
                // Exception; the document is passed in both cases.
                callback(result, _ ? null : new Exception());
            });
        }

        /// <summary>
        /// Draws short strokes outside the block bounded by the first and last line values. Each
        /// vertical line gets a stroke above and below the block, and each horizontal line gets one
        /// to the left and right. Every stroke runs from 3 mm to 6 mm beyond the block edge.
        /// </summary>
        private UIElement CreateTrimMarks(DoubleCollection horizontalLines, DoubleCollection verticalLines)
        {
            // Device-independent units per millimetre at 96 per inch, about 3.78. The 0.1 mm
            // stroke is therefore about 0.38 units.
            const double millimeters = 96.0 / 25.4;

            var container = new Path();
            container.Stroke = Brushes.Black;
            container.StrokeThickness = 0.1 * millimeters;
            // Stretch.Fill scales the geometry's bounds to Width and Height. Those are set to the
            // outer mark extent plus half a stroke, and the path is translated to that extent's
            // corner, so the marks land back at their page positions.
            container.Stretch = Stretch.Fill;
            // Tag true marks this path as trim marks; crop-mark paths carry false.
            container.Tag = true;

            // The line values are expected in ascending order, as the other overload produces
            // them. The first and last values give the block's corners.
            Point point = new Point(verticalLines[0], horizontalLines[0]);
            Size size = new Size(verticalLines.Last() - point.X, horizontalLines.Last() - point.Y);
            Rect rectangle = new Rect(point, size);
            Rect rect = rectangle;
            rect.Inflate(3.0 * millimeters, 3.0 * millimeters);
            Rect rect2 = rectangle;
            rect2.Inflate(6.0 * millimeters, 6.0 * millimeters);

            var content = new StreamGeometry();
            using (var context = content.Open())
            {
                foreach (double value in verticalLines)
                {
                    double x = value;
                    context.BeginFigure(new Point(x, rect.Y), false, false);
                    context.LineTo(new Point(x, rect2.Y), true, false);
                    context.BeginFigure(new Point(x, rect.Bottom), false, false);
                    context.LineTo(new Point(x, rect2.Bottom), true, false);
                }
                foreach (double value in horizontalLines)
                {
                    double y = (double)value;
                    context.BeginFigure(new Point(rect.X, y), false, false);
                    context.LineTo(new Point(rect2.X, y), true, false);
                    context.BeginFigure(new Point(rect.Right, y), false, false);
                    context.LineTo(new Point(rect2.Right, y), true, false);
                }
            }
            rectangle = rect2;
            rectangle.Inflate(container.StrokeThickness * 0.5, container.StrokeThickness * 0.5);

            var geometry = new PathGeometry();
            geometry.AddGeometry(content);
            container.Data = geometry;
            container.RenderTransform = new TranslateTransform(rectangle.X, rectangle.Y);
            container.Width = rectangle.Width;
            container.Height = rectangle.Height;

            return container;
        }

        /// <summary>
        /// Line positions are the block's top, then each row's bottom, plus the start of the next
        /// row when the spacing is positive; columns work the same way. For example, 2 rows of
        /// height 40 starting at y 10 with spacing 5 give 10, 50, 55, 95.
        /// </summary>
        private UIElement CreateTrimMarks(Point location, Size size, int rows = 1, int columns = 1, double rowSpacing = 0.0, double columnSpacing = 0.0)
        {
            var horizontalLines = new DoubleCollection();
            var verticalLines = new DoubleCollection();

            double current = location.Y;
            horizontalLines.Add(current);
            for (int i = 0; i < rows; i++)
            {
                current += size.Height;
                horizontalLines.Add(current);
                if (rowSpacing > 0.0 && i < rows - 1)
                {
                    current += rowSpacing;
                    horizontalLines.Add(current);
                }
            }

            current = location.X;
            verticalLines.Add(current);
            for (int i = 0; i < columns; i++)
            {
                current += size.Width;
                verticalLines.Add(current);
                if (columnSpacing > 0.0 && i < columns - 1)
                {
                    current += columnSpacing;
                    verticalLines.Add(current);
                }
            }

            return CreateTrimMarks(horizontalLines, verticalLines);
        }

        /// <summary>
        /// Draws the mask outline once per rectangle as a dashed path. A single mask object is
        /// reused for every copy: its transform moves its bounds to the origin, scales it to the
        /// first rectangle's size, and then applies a shared translate that is updated before each
        /// AddGeometry call. The code relies on each call taking the mask with its current
        /// transform.
        /// </summary>
        private UIElement CreateCropMarks(List<Rect> rects, Geometry mask)
        {
            const double millimeters = 96.0 / 25.4;

            var container = new Path();
            container.Stroke = Brushes.Black;
            container.StrokeThickness = 0.1 * millimeters;
            container.StrokeDashArray = new DoubleCollection(new[] { 5.0 });
            container.Tag = false;

            var geometry = new PathGeometry();

            // The union of all rectangles. Each copy is placed relative to its corner, and the
            // path is later translated to that corner.
            var cropRect = Rect.Empty;
            foreach (var rect in rects)
            {
                cropRect.Union(rect);
            }

            var translate = new TranslateTransform();
            Transform transform = null;
            if (mask == null)
            {
                // With no mask, a plain rectangle of the first rectangle's size is outlined
                // instead.
                var rect = rects[0];
                mask = new RectangleGeometry(new Rect(rect.Size));
                mask.Transform = translate;
            }
            else
            {
                // The caller's transform is set aside and put back after the loop, so the zone's
                // own geometry is left as it was.
                transform = mask.Transform;
                mask.Transform = null;
                var group = new TransformGroup();
                {
                    var bounds = mask.Bounds;
                    group.Children.Add(new TranslateTransform(-bounds.X, -bounds.Y));
                    // Width and height are scaled separately so a mask of any size fills the
                    // rectangle. For example, bounds 200 wide drawn onto a rectangle 100 wide give
                    // a factor of 0.5.
                    group.Children.Add(new ScaleTransform(rects[0].Width / bounds.Width, rects[0].Height / bounds.Height));
                    group.Children.Add(translate);
                }
                mask.Transform = group;
            }
            foreach (var rect in rects)
            {
                translate.X = rect.X - cropRect.X;
                translate.Y = rect.Y - cropRect.Y;
                geometry.AddGeometry(mask);
            }

            mask.Transform = transform;

            // Half a stroke of padding on each side keeps the outer half of the outline inside the
            // path's size.
            cropRect.Inflate(container.StrokeThickness * 0.5, container.StrokeThickness * 0.5);

            container.Data = geometry;
            container.RenderTransform = new TranslateTransform(cropRect.X, cropRect.Y);
            container.Width = cropRect.Width;
            container.Height = cropRect.Height;
            return container;
        }

        /// <summary>
        /// Builds one rectangle per grid cell, row by row, each step moving by the size plus the
        /// spacing. For example, columns start at x, x + w + s and x + 2(w + s).
        /// </summary>
        private UIElement CreateCropMarks(Point location, Size size, Geometry mask, int rows = 1, int columns = 1, double rowSpacing = 0.0, double columnSpacing = 0.0)
        {
            var list = new List<Rect>();

            double startY = location.Y;
            for (int i = 0; i < rows; i++)
            {
                double startX = location.X;
                for (int j = 0; j < columns; j++)
                {
                    list.Add(new Rect(new Point(startX, startY), size));
                    startX += size.Width + columnSpacing;
                }
                startY += size.Height + rowSpacing;
            }
            return CreateCropMarks(list, mask);
        }
    }
}
