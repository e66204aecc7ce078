/*
 * Wraps one print queue for a WPF window: it holds the print ticket, the printer's resolutions,
 * imageable-area margins and a list of page elements, and sends those elements to the printer as
 * an XPS fixed document. Assigning Printer drives setup: it refreshes the queue, clones its user
 * ticket and rebuilds the resolution list, which needs Factory set first because a default printer
 * registers itself there. Page size, resolution and the native properties dialog all edit
 * CurrentTicket and report changes through three bubbling routed events and the Factory. Print
 * builds one FixedPage per added element and writes them asynchronously. The completed or
 * cancelled callback shows the window's print button again and empties the page list.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Serialization;

namespace Telranix.MediaExpert.Print
{
  /// <summary>
  /// Derives from UIElement, which supplies the AddHandler, RemoveHandler and RaiseEvent calls that
  /// its three events use.
  /// </summary>
  public class AQPrinterModule : UIElement
  {
    /// <summary>
    /// Raised when the media size changes through the PageSize setter or the properties dialog;
    /// both the old and the new value in the args carry the new size.
    /// </summary>
    public static readonly RoutedEvent PageSizeEvent =
      EventManager.RegisterRoutedEvent(
        "PageSizeChanged",
        RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<PageMediaSize>),
        typeof(AQPrinterModule));

    /// <summary>
    /// Raised when the resolution changes; the args carry the ticket's new PageResolution as both
    /// the old and the new value.
    /// </summary>
    public static readonly RoutedEvent PageQualityEvent =
      EventManager.RegisterRoutedEvent(
        "PageQualityChanged",
        RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<PageResolution>),
        typeof(AQPrinterModule));


    /// <summary>
    /// Raised after the properties dialog changes copy count, collation or orientation; the args
    /// carry the whole CurrentTicket.
    /// </summary>
    public static readonly RoutedEvent PrinterSettingsEvent =
      EventManager.RegisterRoutedEvent(
        "PrinterSettingsChanged",
        RoutingStrategy.Bubble,
        typeof(RoutedPropertyChangedEventHandler<PrintTicket>),
        typeof(AQPrinterModule));


    /// <summary>
    /// Elements print in insertion order, one per fixed page; ClearPage, Release and the end of
    /// each job empty the list.
    /// </summary>
    private readonly Collection<UIElement> _uiPages; // List of pages need to be printed 
    /// <summary>
    /// Set by InstallPageResolution to an entry of _pageResolutions, or by the PageResolution
    /// setter; ShowProperties edits its X and Y in place.
    /// </summary>
    private PrinterResolution _currentResolution;
    /// <summary>
    /// Created on the first InstallPageResolution and rebuilt for each printer; when printers are
    /// installed it is never empty after that call, thanks to the 600x600 fallback.
    /// </summary>
    private Collection<PrinterResolution> _pageResolutions;
    private PrintQueue _printer;
    /// <summary>
    /// Filled once by InstallPrintCapabilities; until then PageSizeCount is 0 and GetPageSizeInfo
    /// returns null.
    /// </summary>
    private PrintCapabilities _printerCap;
    /// <summary>
    /// Writer of the most recent job, kept so Cancel can reach it.
    /// </summary>
    private XpsDocumentWriter _xpsDocumentWriter;
    /// <summary>
    /// Static and shared by all instances. Keys are paper-size identifiers and values are display
    /// names read from the resources.
    /// </summary>
    public static Dictionary<string, string> PaperNames;

    public AQPrinterModule()
    {
      _uiPages = new Collection<UIElement>();

      // The table is built only while it is null, so the first instance builds it and later
      // instances reuse it.
      if (PaperNames == null)
      {
        PaperNames = new Dictionary<string, string>
        {
          {"Unknown", Properties.Resources.Unknown},
          {"ISOA0", Properties.Resources.ISOA0},
          {"ISOA1", Properties.Resources.ISOA1},
          {"ISOA10", Properties.Resources.ISOA10},
          {"ISOA2", Properties.Resources.ISOA2},
          {"ISOA3", Properties.Resources.ISOA3},
          {"ISOA3Rotated", Properties.Resources.ISOA3Rotated},
          {"ISOA3Extra", Properties.Resources.ISOA3Extra},
          {"ISOA4", Properties.Resources.ISOA4},
          {"ISOA4Rotated", Properties.Resources.ISOA4Rotated},
          {"ISOA4Extra", Properties.Resources.ISOA4Extra},
          {"ISOA5", Properties.Resources.ISOA5},
          {"ISOA5Rotated", Properties.Resources.ISOA5Rotated},
          {"ISOA5Extra", Properties.Resources.ISOA5Extra},
          {"ISOA6", Properties.Resources.ISOA6},
          {"ISOA6Rotated", Properties.Resources.ISOA6Rotated},
          {"ISOA7", Properties.Resources.ISOA7},
          {"ISOA8", Properties.Resources.ISOA8},
          {"ISOA9", Properties.Resources.ISOA9},
          {"ISOB0", Properties.Resources.ISOB0},
          {"ISOB1", Properties.Resources.ISOB1},
          {"ISOB10", Properties.Resources.ISOB10},
          {"ISOB2", Properties.Resources.ISOB2},
          {"ISOB3", Properties.Resources.ISOB3},
          {"ISOB4", Properties.Resources.ISOB4},
          {"ISOB4Envelope", Properties.Resources.ISOB4Envelope},
          {"ISOB5Envelope", Properties.Resources.ISOB5Envelope},
          {"ISOB5Extra", Properties.Resources.ISOB5Extra},
          {"ISOB7", Properties.Resources.ISOB7},
          {"ISOB8", Properties.Resources.ISOB8},
          {"ISOB9", Properties.Resources.ISOB9},
          {"ISOC0", Properties.Resources.ISOC0},
          {"ISOC1", Properties.Resources.ISOC1},
          {"ISOC10", Properties.Resources.ISOC10},
          {"ISOC2", Properties.Resources.ISOC2},
          {"ISOC3", Properties.Resources.ISOC3},
          {"ISOC3Envelope", Properties.Resources.ISOC3Envelope},
          {"ISOC4", Properties.Resources.ISOC4},
          {"ISOC4Envelope", Properties.Resources.ISOC4Envelope},
          {"ISOC5", Properties.Resources.ISOC5},
          {"ISOC5Envelope", Properties.Resources.ISOC5Envelope},
          {"ISOC6", Properties.Resources.ISOC6},
          {"ISOC6Envelope", Properties.Resources.ISOC6Envelope},
          {"ISOC6C5Envelope", Properties.Resources.ISOC6C5Envelope},
          {"ISOC7", Properties.Resources.ISOC7},
          {"ISOC8", Properties.Resources.ISOC8},
          {"ISOC9", Properties.Resources.ISOC9},
          {"ISODLEnvelope", Properties.Resources.ISODLEnvelope},
          {"ISODLEnvelopeRotated", Properties.Resources.ISODLEnvelopeRotated},
          {"ISOSRA3", Properties.Resources.ISOSRA3},
          {"JapanQuadrupleHagakiPostcard", Properties.Resources.JapanQuadrupleHagakiPostcard},
          {"JISB0", Properties.Resources.JISB0},
          {"JISB1", Properties.Resources.JISB1},
          {"JISB10", Properties.Resources.JISB10},
          {"JISB2", Properties.Resources.JISB2},
          {"JISB3", Properties.Resources.JISB3},
          {"JISB4", Properties.Resources.JISB4},
          {"JISB4Rotated", Properties.Resources.JISB4Rotated},
          {"JISB5", Properties.Resources.JISB5},
          {"JISB5Rotated", Properties.Resources.JISB5Rotated},
          {"JISB6", Properties.Resources.JISB6},
          {"JISB6Rotated", Properties.Resources.JISB6Rotated},
          {"JISB7", Properties.Resources.JISB7},
          {"JISB8", Properties.Resources.JISB8},
          {"JISB9", Properties.Resources.JISB9},
          {"JapanChou3Envelope", Properties.Resources.JapanChou3Envelope},
          {"JapanChou3EnvelopeRotated", Properties.Resources.JapanChou3EnvelopeRotated},
          {"JapanChou4Envelope", Properties.Resources.JapanChou4Envelope},
          {"JapanChou4EnvelopeRotated", Properties.Resources.JapanChou4EnvelopeRotated},
          {"JapanHagakiPostcard", Properties.Resources.JapanHagakiPostcard},
          {"JapanHagakiPostcardRotated", Properties.Resources.JapanHagakiPostcardRotated},
          {"JapanKaku2Envelope", Properties.Resources.JapanKaku2Envelope},
          {"JapanKaku2EnvelopeRotated", Properties.Resources.JapanKaku2EnvelopeRotated},
          {"JapanKaku3Envelope", Properties.Resources.JapanKaku3Envelope},
          {"JapanKaku3EnvelopeRotated", Properties.Resources.JapanKaku3EnvelopeRotated},
          {"JapanYou4Envelope", Properties.Resources.JapanYou4Envelope},
          {"NorthAmerica10x11", Properties.Resources.NorthAmerica10x11},
          {"NorthAmerica10x14", Properties.Resources.NorthAmerica10x14},
          {"NorthAmerica11x17", Properties.Resources.NorthAmerica11x17},
          {"NorthAmerica9x11", Properties.Resources.NorthAmerica9x11},
          {"NorthAmericaArchitectureASheet", Properties.Resources.NorthAmericaArchitectureASheet},
          {"NorthAmericaArchitectureBSheet", Properties.Resources.NorthAmericaArchitectureBSheet},
          {"NorthAmericaArchitectureCSheet", Properties.Resources.NorthAmericaArchitectureCSheet},
          {"NorthAmericaArchitectureDSheet", Properties.Resources.NorthAmericaArchitectureDSheet},
          {"NorthAmericaArchitectureESheet", Properties.Resources.NorthAmericaArchitectureESheet},
          {"NorthAmericaCSheet", Properties.Resources.NorthAmericaCSheet},
          {"NorthAmericaDSheet", Properties.Resources.NorthAmericaDSheet},
          {"NorthAmericaESheet", Properties.Resources.NorthAmericaESheet},
          {"NorthAmericaExecutive", Properties.Resources.NorthAmericaExecutive},
          {"NorthAmericaGermanLegalFanfold", Properties.Resources.NorthAmericaGermanLegalFanfold},
          {"NorthAmericaGermanStandardFanfold", Properties.Resources.NorthAmericaGermanStandardFanfold},
          {"NorthAmericaLegal", Properties.Resources.NorthAmericaLegal},
          {"NorthAmericaLegalExtra", Properties.Resources.NorthAmericaLegalExtra},
          {"NorthAmericaLetter", Properties.Resources.NorthAmericaLetter},
          {"NorthAmericaLetterRotated", Properties.Resources.NorthAmericaLetterRotated},
          {"NorthAmericaLetterExtra", Properties.Resources.NorthAmericaLetterExtra},
          {"NorthAmericaLetterPlus", Properties.Resources.NorthAmericaLetterPlus},
          {"NorthAmericaMonarchEnvelope", Properties.Resources.NorthAmericaMonarchEnvelope},
          {"NorthAmericaNote", Properties.Resources.NorthAmericaNote},
          {"NorthAmericaNumber10Envelope", Properties.Resources.NorthAmericaNumber10Envelope},
          {"NorthAmericaNumber10EnvelopeRotated", Properties.Resources.NorthAmericaNumber10EnvelopeRotated},
          {"NorthAmericaNumber9Envelope", Properties.Resources.NorthAmericaNumber9Envelope},
          {"NorthAmericaNumber11Envelope", Properties.Resources.NorthAmericaNumber11Envelope},
          {"NorthAmericaNumber12Envelope", Properties.Resources.NorthAmericaNumber12Envelope},
          {"NorthAmericaNumber14Envelope", Properties.Resources.NorthAmericaNumber14Envelope},
          {"NorthAmericaPersonalEnvelope", Properties.Resources.NorthAmericaPersonalEnvelope},
          {"NorthAmericaQuarto", Properties.Resources.NorthAmericaQuarto},
          {"NorthAmericaStatement", Properties.Resources.NorthAmericaStatement},
          {"NorthAmericaSuperA", Properties.Resources.NorthAmericaSuperA},
          {"NorthAmericaSuperB", Properties.Resources.NorthAmericaSuperB},
          {"NorthAmericaTabloid", Properties.Resources.NorthAmericaTabloid},
          {"NorthAmericaTabloidExtra", Properties.Resources.NorthAmericaTabloidExtra},
          {"OtherMetricA4Plus", Properties.Resources.OtherMetricA4Plus},
          {"OtherMetricA3Plus", Properties.Resources.OtherMetricA3Plus},
          {"OtherMetricFolio", Properties.Resources.OtherMetricFolio},
          {"OtherMetricInviteEnvelope", Properties.Resources.OtherMetricInviteEnvelope},
          {"OtherMetricItalianEnvelope", Properties.Resources.OtherMetricItalianEnvelope},
          {"PRC1Envelope", Properties.Resources.PRC1Envelope},
          {"PRC1EnvelopeRotated", Properties.Resources.PRC1EnvelopeRotated},
          {"PRC10Envelope", Properties.Resources.PRC10Envelope},
          {"PRC10EnvelopeRotated", Properties.Resources.PRC10EnvelopeRotated},
          {"PRC16K", Properties.Resources.PRC16K},
          {"PRC16KRotated", Properties.Resources.PRC16KRotated},
          {"PRC2Envelope", Properties.Resources.PRC2Envelope},
          {"PRC2EnvelopeRotated", Properties.Resources.PRC2EnvelopeRotated},
          {"PRC32K", Properties.Resources.PRC32K},
          {"PRC32KRotated", Properties.Resources.PRC32KRotated},
          {"PRC32KBig", Properties.Resources.PRC32KBig},
          {"PRC3Envelope", Properties.Resources.PRC3Envelope},
          {"PRC3EnvelopeRotated", Properties.Resources.PRC3EnvelopeRotated},
          {"PRC4Envelope", Properties.Resources.PRC4Envelope},
          {"PRC4EnvelopeRotated", Properties.Resources.PRC4EnvelopeRotated},
          {"PRC5Envelope", Properties.Resources.PRC5Envelope},
          {"PRC5EnvelopeRotated", Properties.Resources.PRC5EnvelopeRotated},
          {"PRC6Envelope", Properties.Resources.PRC6Envelope},
          {"PRC6EnvelopeRotated", Properties.Resources.PRC6EnvelopeRotated},
          {"PRC7Envelope", Properties.Resources.PRC7Envelope},
          {"PRC7EnvelopeRotated", Properties.Resources.PRC7EnvelopeRotated},
          {"PRC8Envelope", Properties.Resources.PRC8Envelope},
          {"PRC8EnvelopeRotated", Properties.Resources.PRC8EnvelopeRotated},
          {"PRC9Envelope", Properties.Resources.PRC9Envelope},
          {"PRC9EnvelopeRotated", Properties.Resources.PRC9EnvelopeRotated},
          {"Roll04Inch", Properties.Resources.Roll04Inch},
          {"Roll06Inch", Properties.Resources.Roll06Inch},
          {"Roll08Inch", Properties.Resources.Roll08Inch},
          {"Roll12Inch", Properties.Resources.Roll12Inch},
          {"Roll15Inch", Properties.Resources.Roll15Inch},
          {"Roll18Inch", Properties.Resources.Roll18Inch},
          {"Roll22Inch", Properties.Resources.Roll22Inch},
          {"Roll24Inch", Properties.Resources.Roll24Inch},
          {"Roll30Inch", Properties.Resources.Roll30Inch},
          {"Roll36Inch", Properties.Resources.Roll36Inch},
          {"Roll54Inch", Properties.Resources.Roll54Inch},
          {"JapanDoubleHagakiPostcard", Properties.Resources.JapanDoubleHagakiPostcard},
          {"JapanDoubleHagakiPostcardRotated", Properties.Resources.JapanDoubleHagakiPostcardRotated},
          {"JapanLPhoto", Properties.Resources.JapanLPhoto},
          {"Japan2LPhoto", Properties.Resources.Japan2LPhoto},
          {"JapanYou1Envelope", Properties.Resources.JapanYou1Envelope},
          {"JapanYou2Envelope", Properties.Resources.JapanYou2Envelope},
          {"JapanYou3Envelope", Properties.Resources.JapanYou3Envelope},
          {"JapanYou4EnvelopeRotated", Properties.Resources.JapanYou4EnvelopeRotated},
          {"JapanYou6Envelope", Properties.Resources.JapanYou6Envelope},
          {"JapanYou6EnvelopeRotated", Properties.Resources.JapanYou6EnvelopeRotated},
          {"NorthAmerica4x6", Properties.Resources.NorthAmerica4x6},
          {"NorthAmerica4x8", Properties.Resources.NorthAmerica4x8},
          {"NorthAmerica5x7", Properties.Resources.NorthAmerica5x7},
          {"NorthAmerica8x10", Properties.Resources.NorthAmerica8x10},
          {"NorthAmerica10x12", Properties.Resources.NorthAmerica10x12},
          {"NorthAmerica14x17", Properties.Resources.NorthAmerica14x17},
          {"BusinessCard", Properties.Resources.BusinessCard},
          {"CreditCard", Properties.Resources.CreditCard}
        };
      }
    }


    private MainWindow _mainWindow;

    /// <summary>
    /// The finalizer only writes a trace line to the console; it releases nothing.
    /// </summary>
    ~AQPrinterModule()
    {
      Console.WriteLine(@"~AQPrinterModule");
    }

    /// <summary>
    /// Empties the resolution list and the pending pages; the module can be filled again by
    /// assigning Printer and adding pages.
    /// </summary>
    public void Release()
    {
      _pageResolutions.Clear();
      _uiPages.Clear();
    }

    public PrintQueue Printer
    {
      get => _printer;
      // Assigning a queue runs the whole setup in InstallPrinter at once, even for the same queue.
      // That reloads the user ticket and discards earlier ticket edits.
      set
      {
        _printer = value;
        InstallPrinter();
      }
    }

    /// <summary>
    /// Replaced as a whole by InstallPrinter and by ShowProperties, so code holding an older ticket
    /// does not see later edits.
    /// </summary>
    public PrintTicket CurrentTicket { get; private set; } // the ticket that will be used to print

    /// <summary>
    /// Hard margins come from InstallPrintCapabilities in capability units (1/96 inch), rounded to
    /// whole numbers and never negative.
    /// </summary>
    public double HardMarginL { get; private set; }

    public double HardMarginR { get; private set; }

    public double HardMarginT { get; private set; }

    public double HardMarginB { get; private set; }

    public AQPrinterFactory Factory { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Zero until InstallPrintCapabilities has run.
    /// </summary>
    public int PageSizeCount
    {
      get
      {
        if (_printerCap != null)
          return _printerCap.PageMediaSizeCapability.Count;

        return 0;
      }
    }

    public PageMediaSize PageSize
    {
      get => CurrentTicket.PageMediaSize;
      // Sets the size on CurrentTicket, raises PageSizeChanged and then copies the ticket's size
      // into Factory, so Factory must be set. Assigning the same value returns early and raises
      // nothing.
      set
      {
        if (CurrentTicket.PageMediaSize == value)
          return;
        CurrentTicket.PageMediaSize = value;
        var eventArgs = new RoutedPropertyChangedEventArgs<PageMediaSize>(value,
          value) {RoutedEvent = PageSizeEvent};
        RaiseEvent(eventArgs);

        Factory.PageMediaSize = CurrentTicket.PageMediaSize;
      }
    }

    public int PageResolutionCount => _pageResolutions.Count;

    public PrinterResolution PageResolution
    {
      get => _currentResolution;
      // Copies X and Y into a new PageResolution on CurrentTicket and raises PageQualityChanged;
      // the same value does nothing. The getter returns the list entry itself, so editing it also
      // changes the list.
      set
      {
        if (_currentResolution == value)
          return;
        _currentResolution = value;
        CurrentTicket.PageResolution = new PageResolution(_currentResolution.X, _currentResolution.Y);
        var eventArgs = new RoutedPropertyChangedEventArgs<PageResolution>(CurrentTicket.PageResolution,
          CurrentTicket.PageResolution) {RoutedEvent = PageQualityEvent};
        RaiseEvent(eventArgs);
      }
    }

    public event RoutedPropertyChangedEventHandler<PageMediaSize> PageSizeChanged
    {
      add => AddHandler(PageSizeEvent, value);
      remove => RemoveHandler(PageSizeEvent, value);
    }

    public event RoutedPropertyChangedEventHandler<PageResolution> PageQualityChanged
    {
      add => AddHandler(PageQualityEvent, value);
      remove => RemoveHandler(PageQualityEvent, value);
    }

    public event RoutedPropertyChangedEventHandler<PrintTicket> PrinterSettingsChanged
    {
      add => AddHandler(PrinterSettingsEvent, value);
      remove => RemoveHandler(PrinterSettingsEvent, value);
    }

    /// <summary>
    /// Returns null for an index outside 0..PageSizeCount-1, which covers every index before
    /// capabilities are installed.
    /// </summary>
    public PageMediaSize GetPageSizeInfo(int index)
    {
      if (index < 0 || index >= PageSizeCount)
        return null;
      return _printerCap.PageMediaSizeCapability.ElementAt(index);
    }

    /// <summary>
    /// Returns null outside 0..PageResolutionCount-1; the result is the list entry itself, not a
    /// copy.
    /// </summary>
    public PrinterResolution GetPageResolutionInfo(int index)
    {
      if (index < 0 || index >= PageResolutionCount)
        return null;
      return _pageResolutions.ElementAt(index);
    }

    /// <summary>
    /// Always reports no collation support.
    /// </summary>
    public bool SupportCollation()
    {
      return false;
    }

    public void ClearPage()
    {
      _uiPages.Clear();
    }

    /// <summary>
    /// Appends to the page queue; nothing is checked or copied here.
    /// </summary>
    public void AddPage(UIElement element)
    {
      _uiPages.Add(element);
    }

    /// <summary>
    /// Opens the driver's own document-properties dialog on the current ticket. When the user
    /// confirms, it adopts the edited settings and raises one event for each group of settings that
    /// changed.
    /// </summary>
    public void ShowProperties(MainWindow mainWindow)
    {
      try
      {
        // Converts between PrintTicket XML and the driver's DEVMODE bytes for this queue; the same
        // converter serves both directions.
        var converter = new PrintTicketConverter(_printer.FullName, _printer.ClientPrintSchemaVersion);
        var hwnd = new WindowInteropHelper(mainWindow).Handle;
        // UserDefault takes settings the ticket does not specify from the user's defaults.
        var newByteDevMode = converter.ConvertPrintTicketToDevMode(CurrentTicket, BaseDevModeType.UserDefault);
        // Pinned so the native call can read and overwrite the managed byte array in place; the
        // one buffer serves as both input and output.
        var gcHandle = GCHandle.Alloc(newByteDevMode, GCHandleType.Pinned);
        var devownmodeNew = gcHandle.AddrOfPinnedObject();

        // A snapshot of the settings, compared after the dialog to decide which events to raise.
        var oldPageMediaSize = CurrentTicket.PageMediaSize;
        var oldPageResolution = CurrentTicket.PageResolution;
        var oldCopyCount = CurrentTicket.CopyCount;
        var oldCllation = CurrentTicket.Collation;
        var oldPageOrientation = CurrentTicket.PageOrientation;

        // Mode 14 combines the Win32 DM_IN_BUFFER, DM_IN_PROMPT and DM_OUT_BUFFER flags: read the
        // buffer, show the dialog, write the result back. A return of 1 means the user pressed OK;
        // cancelling leaves CurrentTicket untouched.
        var ret = DocumentProperties(hwnd, IntPtr.Zero, _printer.FullName, devownmodeNew, devownmodeNew, 14);
        if (ret == 1)
        {
          // The edited DEVMODE becomes a new ticket object that replaces the old one entirely.
          CurrentTicket = converter.ConvertDevModeToPrintTicket(newByteDevMode);

          // On a media size change, raises PageSizeChanged and mirrors the size to Factory, as the
          // PageSize setter does.
          if (oldPageMediaSize != CurrentTicket.PageMediaSize)
          {
            var eventArgs = new RoutedPropertyChangedEventArgs<PageMediaSize>(
              CurrentTicket.PageMediaSize, CurrentTicket.PageMediaSize) {RoutedEvent = PageSizeEvent};
            RaiseEvent(eventArgs);

            Factory.PageMediaSize = CurrentTicket.PageMediaSize;
          }

          // A resolution counts only when both axes are present and positive, and either no old
          // resolution existed or an axis differs. Example: old 600x600 and new 300x300 raises the
          // event; a new 0x0 or a missing Y raises nothing.
          if ((CurrentTicket.PageResolution != null &&
               CurrentTicket.PageResolution.X != null && CurrentTicket.PageResolution.X > 0 &&
               CurrentTicket.PageResolution.Y != null && CurrentTicket.PageResolution.Y > 0) &&
              (oldPageResolution == null ||
               oldPageResolution.X != CurrentTicket.PageResolution.X ||
               oldPageResolution.Y != CurrentTicket.PageResolution.Y))
          {
            var eventArgs = new RoutedPropertyChangedEventArgs<PageResolution>(
              CurrentTicket.PageResolution, CurrentTicket.PageResolution) {RoutedEvent = PageQualityEvent};
            RaiseEvent(eventArgs);

            // Writes the new axes into the current list entry in place rather than through the
            // setter, so no second event is raised and CurrentTicket is not rebuilt.
            PageResolution.X = CurrentTicket.PageResolution.X.HasValue
              ? CurrentTicket.PageResolution.X.GetValueOrDefault()
              : 0;
            PageResolution.Y = CurrentTicket.PageResolution.Y.HasValue
              ? CurrentTicket.PageResolution.Y.GetValueOrDefault()
              : 0;
          }

          // Copy count, collation and orientation are compared as nullable values. Any difference
          // pushes every non-null one into Factory and raises a single PrinterSettingsChanged.
          if (oldCopyCount != CurrentTicket.CopyCount
              || oldCllation != CurrentTicket.Collation
              || oldPageOrientation != CurrentTicket.PageOrientation)
          {
            if (CurrentTicket.CopyCount != null)
              Factory.CopiesEachPicture = CurrentTicket.CopyCount.Value;
            // Factory keeps collation as a flag that is true only for Collated.
            if (CurrentTicket.Collation != null)
              Factory.Collate = CurrentTicket.Collation.Value == Collation.Collated;
            if (CurrentTicket.PageOrientation != null)
              Factory.PageOrient = CurrentTicket.PageOrientation.Value;

            var eventArgs = new RoutedPropertyChangedEventArgs<PrintTicket>(CurrentTicket, CurrentTicket)
            {
              RoutedEvent = PrinterSettingsEvent
            };
            RaiseEvent(eventArgs);
          }
        }

        // Releases the pin once the round trip is done.
        gcHandle.Free();
      }
      catch (Exception)
      {
        // Any failure in conversion, the native call or an event handler shows a message instead
        // of propagating.
        Helper.GetService<IMessageDialogService>().Show("Can't show the printer's advance dialog", "",
          MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
      }
    }

    /// <summary>
    /// Swallows the exception by marking it handled.
    /// </summary>
    private static void HandlePinterDispatcherUnhandledException(object sender,
      DispatcherUnhandledExceptionEventArgs e)
    {
      e.Handled = true;
    }

    /// <summary>
    /// Swallows the exception by marking it handled.
    /// </summary>
    private static void HandlePinterUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      e.Handled = true;
    }

    /// <summary>
    /// Builds the document and starts an asynchronous XPS write. The method returns before printing
    /// finishes, and the writer's callbacks restore the window.
    /// </summary>
    public void Print(MainWindow mainWindow)
    {
      // These handlers mark every dispatcher exception as handled for the whole application while
      // a job runs. They are removed in the completed and cancelled callbacks, or at once when
      // starting the job fails.
      Application.Current.DispatcherUnhandledException += HandlePinterDispatcherUnhandledException;
      Dispatcher.UnhandledException += HandlePinterUnhandledException;
      try
      {
        _mainWindow = mainWindow;
        // Pages are built before the writer exists, so a failing page throws into the catch with
        // no writer events attached.
        var document = CreateFixedDocumentWithPages(_printer);
        _xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(_printer);
        // Handlers are attached before WriteAsync so no progress or completion notification is
        // missed.
        _xpsDocumentWriter.WritingProgressChanged += AsyncPrintProgress;
        _xpsDocumentWriter.WritingCompleted += AsyncPrintCompleted;
        _xpsDocumentWriter.WritingCancelled += AsyncPrintCanceled;
        _xpsDocumentWriter.WritingPrintTicketRequired += AsyncPrintTicketRequired;

        _mainWindow.ButtonPrint.Visibility = Visibility.Hidden;
        _mainWindow.PrintingProgressBar.Visibility = Visibility.Visible;
        // The maximum is pages times copies, counting one copy when CopyCount is unset. Example: 3
        // pages with CopyCount 2 gives 6; with no copy count it gives 3.
        _mainWindow.PrintingProgressBar.Maximum = _uiPages.Count * (CurrentTicket.CopyCount ?? 1);
        _mainWindow.PrintingProgressBar.Value = 0;

        // Returns at once; on completion or cancellation the writer runs AsyncPrintCompleted or
        // AsyncPrintCanceled.
        _xpsDocumentWriter.WriteAsync(document);
      }
      catch (Exception)
      {
        // Undoes the setup at the top of Print, so a failed start leaves no global handlers
        // attached and no hidden print button.
        Application.Current.DispatcherUnhandledException -= HandlePinterDispatcherUnhandledException;
        Dispatcher.UnhandledException -= HandlePinterUnhandledException;
        if (_mainWindow != null)
        {
          _mainWindow.ButtonPrint.Visibility = Visibility.Visible;
          _mainWindow.PrintingProgressBar.Visibility = Visibility.Hidden;
        }
        Helper.GetService<IMessageDialogService>().Show("Can't print the document", "",
          MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
      }
    }

    /// <summary>
    /// Does nothing before the first Print; otherwise asks the writer to stop, which leads to
    /// AsyncPrintCanceled.
    /// </summary>
    public void Cancel()
    {
      if (_xpsDocumentWriter != null)
        _xpsDocumentWriter.CancelAsync();
    }

    /// <summary>
    /// Returns one FixedDocument with a PageContent for each queued element, in queue order. The
    /// page size comes from CurrentTicket; pq is only passed through.
    /// </summary>
    public FixedDocument CreateFixedDocumentWithPages(PrintQueue pq)
    {
      var doc = CreateFixedDocument();

      // Building stops at the first page that throws, and the exception is passed to the caller.
      // An element that already has a parent panel makes the child add throw, which ends the loop.
      foreach (var currentIndex in _uiPages)
      {
        var page = CreateImagePageContent(pq, currentIndex);
        doc.Pages.Add(page);
      }

      return doc;
    }

    private FixedDocument CreateFixedDocument()
    {
      var doc = new FixedDocument();

      return doc;
    }

    /// <summary>
    /// Sizes the page from the ticket's media size, swapping width and height for landscape.
    /// Example: 816 by 1056 media in landscape gives a page 1056 wide and 816 high. Media width and
    /// height must be set, because .Value is read directly.
    /// </summary>
    private PageContent CreateImagePageContent(PrintQueue pq, UIElement visual)
    {
      var pageContent = new PageContent();
      var page = CreateFixedPage(visual);

      if (CurrentTicket.PageOrientation == PageOrientation.Landscape)
      {
        page.Width = CurrentTicket.PageMediaSize.Height.Value;
        page.Height = CurrentTicket.PageMediaSize.Width.Value;
      }
      else
      {
        page.Width = CurrentTicket.PageMediaSize.Width.Value;
        page.Height = CurrentTicket.PageMediaSize.Height.Value;
      }

      // The page-level ticket travels with each page; document-level tickets come from
      // AsyncPrintTicketRequired.
      page.PrintTicket = CurrentTicket;

      ((IAddChild) pageContent).AddChild(page);
      return pageContent;
    }

    /// <summary>
    /// Wraps one element as the only child of a new FixedPage.
    /// </summary>
    private FixedPage CreateFixedPage(UIElement visual)
    {
      var page = new FixedPage {Children = {visual}};
      return page;
    }

    /// <summary>
    /// When the job finishes, detaches the global exception handlers, shows the print button again,
    /// drops the printed pages and requests a garbage collection.
    /// </summary>
    private void AsyncPrintCompleted(object sender, WritingCompletedEventArgs e)
    {
      Application.Current.DispatcherUnhandledException -= HandlePinterDispatcherUnhandledException;
      Dispatcher.UnhandledException -= HandlePinterUnhandledException;
      _mainWindow.ButtonPrint.Visibility = Visibility.Visible;
      _mainWindow.PrintingProgressBar.Visibility = Visibility.Hidden;
      ClearPage();
      GC.Collect();
    }

    /// <summary>
    /// Same cleanup as on completion, so a cancelled job also leaves the page list empty and the
    /// handlers removed.
    /// </summary>
    private void AsyncPrintCanceled(object sender, WritingCancelledEventArgs e)
    {
      Application.Current.DispatcherUnhandledException -= HandlePinterDispatcherUnhandledException;
      Dispatcher.UnhandledException -= HandlePinterUnhandledException;
      _mainWindow.ButtonPrint.Visibility = Visibility.Visible;
      _mainWindow.PrintingProgressBar.Visibility = Visibility.Hidden;
      ClearPage();
      GC.Collect();
    }

    private void AsyncPrintProgress(object sender, WritingProgressChangedEventArgs e)
    {
      string.Format("{0} - {1}", e.WritingLevel, e.Number);

      // Moves the bar to the number the writer reports with each progress event.
      _mainWindow.PrintingProgressBar.Value = e.Number;
    }

    /// <summary>
    /// Gives the writer CurrentTicket for the document sequence and the document. Page-level
    /// requests are left unchanged, so each page keeps the ticket set on it in
    /// CreateImagePageContent.
    /// </summary>
    private void AsyncPrintTicketRequired(object sender, WritingPrintTicketRequiredEventArgs e)
    {
      if (e.CurrentPrintTicketLevel == PrintTicketLevel.FixedDocumentSequencePrintTicket)
      {
        e.CurrentPrintTicket = CurrentTicket;
      }
      else if (e.CurrentPrintTicketLevel == PrintTicketLevel.FixedDocumentPrintTicket)
      {
        e.CurrentPrintTicket = CurrentTicket;
      }
    }

    /// <summary>
    /// Order matters: Name and CurrentTicket must be set before InstallPageResolution, which looks
    /// the printer up by Name and matches resolutions against the ticket.
    /// </summary>
    private void InstallPrinter()
    {
      // Refresh reloads the queue's properties before its user ticket is cloned.
      _printer.Refresh();
      Name = _printer.FullName;

      // A clone, so edits to CurrentTicket never change the queue's stored user ticket.
      CurrentTicket = _printer.UserPrintTicket.Clone();

      InstallPageResolution();
    }

    /// <summary>
    /// Runs once per instance: a later call, even after Printer changes, keeps the first
    /// capabilities and margins.
    /// </summary>
    public void InstallPrintCapabilities()
    {
      if (_printerCap != null)
        return;

      _printerCap = _printer.GetPrintCapabilities();

      // Margins are reset to zero first, so a printer without an imageable area reports none.
      HardMarginL = HardMarginR = HardMarginT = HardMarginB = 0;

      if (_printerCap.PageImageableArea == null)
        return;

      if (_printerCap.OrientedPageMediaWidth != null)
      {
        // Left and top margins are the imageable origin rounded half up; right and bottom are what
        // remains of the media after origin and extent. Example: width 816, origin 18.3 and extent
        // 780 give left 18 and right (int)(816 - 18 - 780 + 0.5) = 18.
        HardMarginL = (int) (_printerCap.PageImageableArea.OriginWidth + 0.5);

        // The right margin is computed only when the left one is positive; otherwise it stays 0.
        if (HardMarginL > 0)
          HardMarginR = (int) (_printerCap.OrientedPageMediaWidth.Value - HardMarginL -
                               _printerCap.PageImageableArea.ExtentWidth + 0.5);
      }
      if (_printerCap.OrientedPageMediaHeight != null)
      {
        HardMarginT = (int) (_printerCap.PageImageableArea.OriginHeight + 0.5);

        // The bottom margin is computed only when the top one is positive; otherwise it stays 0.
        if (HardMarginT > 0)
          HardMarginB = (int) (_printerCap.OrientedPageMediaHeight.Value - HardMarginT -
                               _printerCap.PageImageableArea.ExtentHeight + 0.5);
      }

      // Clamps negative results, which occur when origin plus extent exceed the media size.
      if (HardMarginL < 0)
        HardMarginL = 0;
      if (HardMarginR < 0)
        HardMarginR = 0;
      if (HardMarginT < 0)
        HardMarginT = 0;
      if (HardMarginB < 0)
        HardMarginB = 0;
    }

    /// <summary>
    /// Rebuilds the resolution list for the printer named Name from System.Drawing printer
    /// settings, then picks the entry that matches CurrentTicket, or else the first one.
    /// </summary>
    private void InstallPageResolution()
    {
      if (_pageResolutions == null)
        _pageResolutions = new Collection<PrinterResolution>();

      // With no printers installed, the list and the current choice are left unchanged.
      if (PrinterSettings.InstalledPrinters.Count > 0)
      {
        _pageResolutions.Clear();

        var printerSettings = new PrinterSettings {PrinterName = Name};

        foreach (PrinterResolution currentPageResolution in printerSettings.PrinterResolutions)
        {
          // Each entry is a fresh copy, so the list owns objects that are separate from
          // PrinterSettings.
          var pageResolution = new PrinterResolution {Kind = currentPageResolution.Kind, X = currentPageResolution.X, Y = currentPageResolution.Y};
          // The first pass keeps only entries whose axes are both positive, and selects the one
          // equal on both axes to the ticket's resolution.
          if (pageResolution.X > 0 && pageResolution.Y > 0)
          {
            _pageResolutions.Add(pageResolution);
            if ((CurrentTicket != null) && (CurrentTicket.PageResolution != null))
              if ((CurrentTicket.PageResolution.X == currentPageResolution.X) &&
                  (CurrentTicket.PageResolution.Y == currentPageResolution.Y))
                _currentResolution = pageResolution;
          }
        }

        // The second pass runs only when no entry had both axes positive. It turns Draft, Low,
        // Medium and High entries into numbers; other kinds keep their values and so fail the
        // positive check below.
        if (_pageResolutions.Count <= 0) // no any resoluiton kind
        {
          foreach (PrinterResolution currentPageResolution in printerSettings.PrinterResolutions)
          {
            var pageResolution = new PrinterResolution {Kind = currentPageResolution.Kind, X = currentPageResolution.X, Y = currentPageResolution.Y};
            var nonSquaredPixelMode = false;

            // Each axis maps -1 to 96, -2 to 150, -3 to 300 and any other value to 600. Example: a
            // Low entry with X = Y = -2 becomes 150x150.
            switch (pageResolution.Kind)
            {
              case PrinterResolutionKind.Draft:
              case PrinterResolutionKind.Low:
              case PrinterResolutionKind.Medium:
              case PrinterResolutionKind.High:
              {
                // Axes that differed before mapping mark a non-square mode, in which the ticket is
                // matched on X alone.
                if (pageResolution.X != pageResolution.Y)
                  nonSquaredPixelMode = true;

                if (pageResolution.X == -1)
                  pageResolution.X = 96;
                else if (pageResolution.X == -2)
                  pageResolution.X = 150;
                else if (pageResolution.X == -3)
                  pageResolution.X = 300;
                else
                  pageResolution.X = 600;
                if (pageResolution.Y == -1)
                  pageResolution.Y = 96;
                else if (pageResolution.Y == -2)
                  pageResolution.Y = 150;
                else if (pageResolution.Y == -3)
                  pageResolution.Y = 300;
                else
                  pageResolution.Y = 600;
              }
                break;
            } // end switch

            if (pageResolution.X > 0 && pageResolution.Y > 0)
            {
              _pageResolutions.Add(pageResolution);
              if ((CurrentTicket != null) && (CurrentTicket.PageResolution != null))
              {
                if (CurrentTicket.PageResolution.X == pageResolution.X)
                {
                  if (nonSquaredPixelMode)
                    _currentResolution = pageResolution;
                  else if (CurrentTicket.PageResolution.Y == pageResolution.Y)
                    _currentResolution = pageResolution;
                }
              }
            }
          } // end foreach
        }

        // Last resort is a single 600x600 Custom entry, so the list is never empty past this
        // point.
        if (_pageResolutions.Count <= 0)
        {
          var pageResolution = new PrinterResolution();
          _pageResolutions.Add(pageResolution);
          pageResolution.X = 600;
          pageResolution.Y = 600;
          pageResolution.Kind = PrinterResolutionKind.Custom;
        }

        // A resolution left from a previous printer, or one that was never matched, falls back to
        // the first entry.
        if (_currentResolution == null || !_pageResolutions.Contains(_currentResolution))
          _currentResolution = _pageResolutions.ElementAt(0);

        // The system default printer registers itself as Factory's current printer, so Factory
        // must be set before Printer is assigned.
        if (printerSettings.IsDefaultPrinter)
          Factory.CurrentPrinter = this;
      }
    }

    /// <summary>
    /// Win32 DocumentPropertiesW from winspool; ShowProperties calls it with a null printer handle
    /// and the queue's full name.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true,
      CallingConvention = CallingConvention.StdCall)]
    private static extern int DocumentProperties([In] IntPtr hwnd, [In] IntPtr hPrinter,
      [In] [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, [Out] IntPtr pDevModeOutput,
      [In] IntPtr pDevModeInput, [In] int fMode);
  }
}
