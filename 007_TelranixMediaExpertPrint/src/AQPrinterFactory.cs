/*
 * Lays out a list of photos as WPF preview pages for printing and sends a chosen range of those
 * pages to the selected print queue. Layout settings are held in cm or inch. These include
 * margins, thumbnail size, spacing, border, captions, copies and collation. BuildFormat clamps
 * them against limits it recomputes from the current page size, and raises a bubbling routed event
 * whenever a limit or a clamped value moves. Most setters clear _pages and call BuildPages, which
 * runs BuildFormat and then creates one grid page per screenful of cells; lighter setters only
 * restyle the cells that already exist. Images are imported as thumbnails first, and a background
 * STA thread can swap in full bitmaps, marshalling cell updates to the dispatcher. The
 * _buildingFormat flag stops handlers of the events raised mid-layout from writing settings back
 * or starting a nested rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.MediaExpert.Print.Controls;
using System.Windows.Media.Effects;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// Derives from UIElement so it can own routed events through AddHandler and RaiseEvent, even
    /// though it is never shown itself. All layout state lives in the private fields at the end of
    /// the class, and every change path funnels into BuildFormat.
    /// </summary>
    public class AQPrinterFactory : UIElement
    {
        /// <summary>
        /// Signature of BuildPages, used to queue BuildPages onto the dispatcher when it is called
        /// from a non-UI thread.
        /// </summary>
        private delegate int BuildPagesDelegate(Collection<AQPrintPage> pages);
        /// <summary>
        /// Every event below is registered with bubbling routing and this class as owner. The
        /// double-valued events are raised here through RaiseDoubleEvent with 0 as both old and new
        /// value, so handlers must read the matching property instead of the event arguments.
        /// </summary>
        public static readonly RoutedEvent CurrentPrinterEvent =
            EventManager.RegisterRoutedEvent("CurrentPrinterChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<AQPrinterModule>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent MinMarginEvent =
            EventManager.RegisterRoutedEvent("MinMarginChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent MaxMarginEvent =                                     
            EventManager.RegisterRoutedEvent("MaxMarginChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent MarginEvent =
            EventManager.RegisterRoutedEvent("MarginChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSizeEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSizeChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSizeWidthEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSizeWidthChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSizeHeightEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSizeHeightChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSizeMaxEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSizeMaxChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSpaceEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSpaceChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent ThumbnailSpaceMaxEvent =
            EventManager.RegisterRoutedEvent("ThumbnailSpaceMaxChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent BorderEvent =
            EventManager.RegisterRoutedEvent("BorderChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent BorderWidthEvent =
            EventManager.RegisterRoutedEvent("BorderWidthChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent BorderHeightEvent =
            EventManager.RegisterRoutedEvent("BorderHeightChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent BorderMaxEvent =
            EventManager.RegisterRoutedEvent("BorderMaxChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(AQPrinterFactory));
        /// <summary>
        /// ImageLayout and PageCount events carry the real new value in both the old and new slots
        /// of the arguments.
        /// </summary>
        public static readonly RoutedEvent ImageLayoutEvent =
            EventManager.RegisterRoutedEvent("ImageLayoutChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent PageCountEvent =
            EventManager.RegisterRoutedEvent("PageCountChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(AQPrinterFactory));
        public static readonly RoutedEvent UnitEvent =
            EventManager.RegisterRoutedEvent("UnitChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<UnitMode>), typeof(AQPrinterFactory));
        /// <summary>
        /// Backing dependency property for Collate, default true; the setter also pushes the value
        /// into the print ticket when the printer collates itself.
        /// </summary>
        public static readonly DependencyProperty CollateProperty =
            DependencyProperty.Register("Collate", typeof(bool), typeof(AQPrinterFactory), new UIPropertyMetadata(true));
 
        public ConfigurationHelper PrinterConfig { get; set; }

        /// <summary>
        /// Printers must be installed first: InstallPrinters creates _printers and _pages and picks
        /// a current printer. InstallImages then creates _images, but only when at least one queue
        /// was found; with none, _images stays null, and the null checks in UpdatePages and the
        /// size setters let those setters return without building.
        /// </summary>
        public AQPrinterFactory()
        {
            _textFont = new FontFamily("Arial");
            int cnt = InstallPrinters();
            try
            {
                if (cnt > 0)
                    InstallImages();
            }
            catch
            {
                // A failure while creating the image list is reported in a dialog instead of
                // escaping the constructor.
                Helper.GetService<IMessageDialogService>().Show("Install images failed", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
            }
        }

        ~AQPrinterFactory()
        {
            Console.WriteLine("~AQPrinterFactory");
        }

        /// <summary>
        /// Tears everything down in dependency order. The background loader is aborted first so it
        /// stops reading _images. Cell image sources are then cleared so pages no longer reference
        /// the bitmaps. After that the image entries drop their bitmaps, each printer module gets
        /// Release, and the selected metadata fields are emptied.
        /// </summary>
        public void ReleaseAll()
        {
            if (_loadingPhotoThread != null && _loadingPhotoThread.ThreadState != ThreadState.Stopped)
                _loadingPhotoThread.Abort();
            foreach (AQImageCell cell in _pages.SelectMany(page => page.imageContainer.Children.OfType<AQImageCell>()))
                cell.CellImage.Source = null;

            _pages.Clear();
            foreach (AQPrintImage a in _images)
                a.Image = null;
            _images.Clear();
            foreach (AQPrinterModule printer in _printers)
                printer.Release();
            _printers.Clear();
            MetaDataTypes.Clear();
        }

        /// <summary>
        /// Converts device-independent pixels (96 per inch) to the current unit. For example, 96 px
        /// gives 1 inch, or 2.54 cm in cm mode, and 48 px in cm mode gives 1.27 cm.
        /// </summary>
        public double ConvertPixelToUnit(double pixel)
        {
            if (_unit == UnitMode.Cm)
                return pixel * 2.54 / AQPrinterFactory.MonitorDpi;
            return pixel / AQPrinterFactory.MonitorDpi;
        }

        /// <summary>
        /// Inverse of ConvertPixelToUnit; the parameter is named inch but it is read in whichever
        /// unit is current. For example, 1 cm gives 96 / 2.54 ≈ 37.8 px, and 1 inch gives 96 px.
        /// </summary>
        public double ConvertUnitToPixel(double inch)
        {
            if (_unit == UnitMode.Cm)
                return inch * AQPrinterFactory.MonitorDpi / 2.54;
            return inch * AQPrinterFactory.MonitorDpi;
        }

        /// <summary>
        /// Tolerant comparison in the current unit. It decides whether a recomputed limit or
        /// clamped value counts as changed, so rounding noise from the pixel/unit round trips does
        /// not raise change events.
        /// </summary>
        public bool IsEqualUnit(double a, double b)
        {
            if (_unit == UnitMode.Cm)
                return IsEqualCm(a, b);
            return IsEqualInch(a, b);
        }

        /// <summary>
        /// Differences strictly below the fixed cm tolerance count as equal: 2.000 and 2.002 match,
        /// while 2.000 and 2.003 do not.
        /// </summary>
        public bool IsEqualCm(double a, double b)
        {
            const double gap = 0.0026458333330228920;
            if (Math.Abs(a - b) < gap)
                return true;
            return false;
        }
        /// <summary>
        /// Same test with the inch tolerance: 1.0 and 1.0005 match, while 1.0 and 1.002 do not.
        /// </summary>
        public bool IsEqualInch(double a, double b)
        {
            const double gap = 0.0010416666821887095;
            if (Math.Abs(a - b) < gap)
                return true;
            return false;
        }

        /// <summary>
        /// Each CLR event below only wraps AddHandler/RemoveHandler for its routed event, so
        /// listeners can subscribe with ordinary += syntax or through routed handlers higher in a
        /// tree.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<AQPrinterModule> CurrentPrinterChanged
        {
            add { AddHandler(AQPrinterFactory.CurrentPrinterEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.CurrentPrinterEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> MinMarginChanged
        {
            add { AddHandler(AQPrinterFactory.MinMarginEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.MinMarginEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> MaxMarginChanged
        {
            add { AddHandler(AQPrinterFactory.MaxMarginEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.MaxMarginEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> MarginChanged
        {
            add { AddHandler(AQPrinterFactory.MarginEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.MarginEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSizeMaxChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSizeMaxEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSizeMaxEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSizeChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSizeEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSizeEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSizeWidthChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSizeWidthEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSizeWidthEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSizeHeightChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSizeHeightEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSizeHeightEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSpaceMaxChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSpaceMaxEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSpaceMaxEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> ThumbnailSpaceChanged
        {
            add { AddHandler(AQPrinterFactory.ThumbnailSpaceEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ThumbnailSpaceEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> BorderMaxChanged
        {
            add { AddHandler(AQPrinterFactory.BorderMaxEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.BorderMaxEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> BorderChanged
        {
            add { AddHandler(AQPrinterFactory.BorderEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.BorderEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> BorderWidthChanged
        {
            add { AddHandler(AQPrinterFactory.BorderWidthEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.BorderWidthEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> BorderHeightChanged
        {
            add { AddHandler(AQPrinterFactory.BorderHeightEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.BorderHeightEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<int> ImageLayoutChanged
        {
            add { AddHandler(AQPrinterFactory.ImageLayoutEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.ImageLayoutEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<int> PageCountChanged
        {
            add { AddHandler(AQPrinterFactory.PageCountEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.PageCountEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<UnitMode> UnitChanged
        {
            add { AddHandler(AQPrinterFactory.UnitEvent, value); }
            remove { RemoveHandler(AQPrinterFactory.UnitEvent, value); }
        }

        /// <summary>
        /// Copies the current printer's hard margins, which are in pixels, into the MinMargin
        /// properties in the current unit. CalculateMaxThumbnailSize later uses them as lower
        /// bounds for the user margins. It returns true and raises MinMarginChanged only if at
        /// least one side moved beyond tolerance. It requires _currentPrinter to be set.
        /// </summary>
        private bool UpdateHardMargin()
        {
            double left = ConvertPixelToUnit(_currentPrinter.HardMarginL);
            double right = ConvertPixelToUnit(_currentPrinter.HardMarginR);
            double top = ConvertPixelToUnit(_currentPrinter.HardMarginT);
            double bottom = ConvertPixelToUnit(_currentPrinter.HardMarginB);

            // In landscape the sheet is turned, so the printer's bottom edge becomes the left
            // side, top becomes right, left becomes top and right becomes bottom.
            if (this._pageOrient == PageOrientation.Landscape)
            {
                left = ConvertPixelToUnit(_currentPrinter.HardMarginB);
                right = ConvertPixelToUnit(_currentPrinter.HardMarginT);
                top = ConvertPixelToUnit(_currentPrinter.HardMarginL);
                bottom = ConvertPixelToUnit(_currentPrinter.HardMarginR);
            }

            if (!IsEqualUnit(left, MinMarginLeft) || !IsEqualUnit(right, MinMarginRight) ||
                !IsEqualUnit(top, MinMarginTop) || !IsEqualUnit(bottom, MinMarginBottom))
            {
                MinMarginLeft = left;
                MinMarginRight = right;
                MinMarginTop = top;
                MinMarginBottom = bottom;
                RaiseDoubleEvent(0, AQPrinterFactory.MinMarginEvent);
                return true;
            }
            return false;
        }

        /// <summary>
        /// do not modify properties in the event
        /// </summary>
        public AQPrinterModule CurrentPrinter
        {
            get { return _currentPrinter; }
            // Setting the same instance does nothing. A new printer gets its capabilities
            // installed before CurrentPrinterChanged is raised, so handlers see a ready module.
            // The pages are rebuilt with the fixed layout only when the new hard margins differ
            // from the old ones.
            set
            {
                if (_currentPrinter == value)
                    return;
                _currentPrinter = value;
                _currentPrinter.InstallPrintCapabilities();
                RoutedPropertyChangedEventArgs<AQPrinterModule> e = new RoutedPropertyChangedEventArgs<AQPrinterModule>(_currentPrinter, value) { RoutedEvent = AQPrinterFactory.CurrentPrinterEvent};
                RaiseEvent(e);

                if (UpdateHardMargin())
                    UpdatePagesUsingFixedLayout();
            }
        }

        public PageOrientation PageOrient
        {
            get { return _pageOrient; }
            set
            {
                // The orientation is pushed into the printer's ticket before the equality test, so
                // the ticket is brought back in line even when the factory already holds this
                // orientation.
                if (CurrentPrinter != null)
                    if (CurrentPrinter.CurrentTicket.PageOrientation != value)
                        CurrentPrinter.CurrentTicket.PageOrientation = value;
                if (_pageOrient == value)
                    return;
                _pageOrient = value;

                // Hard margins are recomputed because their side mapping depends on orientation.
                // The rebuild always runs, since page width and height swap.
                UpdateHardMargin();
                UpdatePagesUsingFixedLayout();
            }
        }

        public PageMediaSize PageMediaSize
        {
            // Write-only. A null media size is ignored. The unit is chosen from the media name: a
            // name containing "America" or "Roll" switches to inch, and any other name uses cm.
            set
            {
                if (value == null)
                    return;

                UnitMode newMode = UnitMode.Cm;
                String mediaName = value.PageMediaSizeName.ToString();
                if (mediaName.Contains("America") || mediaName.Contains("Roll"))    //our unit are cm and inch
                    newMode = UnitMode.Inch;

                RoutedPropertyChangedEventArgs<UnitMode> e;
                // Nothing happens when width, height and derived unit all match what is stored. A
                // change of unit raises UnitChanged with the new unit in both slots before the
                // fixed-layout rebuild.
                if (_pageSize != null && _pageSize.Width.Value == value.Width.Value && _pageSize.Height.Value == value.Height.Value &&
                    newMode == _unit)
                    return;
                _pageSize = value;
                if (newMode != _unit)
                {
                    _unit = newMode;
                    e = new RoutedPropertyChangedEventArgs<UnitMode>(_unit, _unit) { RoutedEvent = AQPrinterFactory.UnitEvent};
                    RaiseEvent(e);
                }
                UpdatePagesUsingFixedLayout();
            }
        }

        /// <summary>
        /// Two guards drop writes. _buildingLinkThumbnail drops the write-back from a handler of
        /// the linked-height event, and _buildingFormat drops writes made while BuildFormat is
        /// raising its events. Accepted values are clamped to [0, MaxThumbnailWidth].
        /// </summary>
        public double ThumbnailWidth
        {
            get { return _thumbnailWidth; }
            set
            {
                if (_buildingLinkThumbnail)
                    return;
                if (_buildingFormat)
                    return; 
                if (_thumbnailWidth == value)
                    return;
                // Despite its name, old holds the requested change, not the previous width. With
                // linking on, the height is shifted by that same amount.
                double old = value - _thumbnailWidth;
                _thumbnailWidth = Math.Max(0, Math.Min(value, MaxThumbnailWidth));

                if (_linkThumbnailSize)
                {
                    // Example: width 3 → 4 and height 2 with linking gives a delta of 1 and a new
                    // height of 3, if MaxThumbnailHeight allows. The linked side is applied only
                    // when it actually changes and stays above zero.
                    double ht = Math.Max(0, Math.Min(_thumbnailHeight + old, MaxThumbnailHeight));
                    if (_thumbnailHeight != ht && ht > 0)
                    {
                        _buildingLinkThumbnail = true;
                        _thumbnailHeight = ht;
                        RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSizeHeightEvent);
                    }
                }

                // A new thumbnail size can change how many cells fit per page, so pages are
                // recreated instead of re-laid, and the page count is re-announced.
                if (_pages != null && _images != null)
                {
                    _pages.Clear();
                    BuildPages(_pages);
                    RaisePageCountChangedEvent();
                }
                // Cleared only after the rebuild, so events raised inside BuildPages cannot write
                // either thumbnail dimension back.
                _buildingLinkThumbnail = false;
            }
        }

        public double ThumbnailHeight
        {
            get { return _thumbnailHeight; }
            // Mirror of ThumbnailWidth with the roles of height and width swapped; the same
            // guards, delta linking and full rebuild apply.
            set
            {
                if (_buildingLinkThumbnail)
                    return;
                if (_buildingFormat)
                    return;
                if (_thumbnailHeight == value)
                    return;
                double old = value - _thumbnailHeight;
                _thumbnailHeight = Math.Max(0, Math.Min(value, MaxThumbnailHeight));

                if (_linkThumbnailSize)
                {
                    double wd = Math.Max(0, Math.Min(_thumbnailWidth + old, MaxThumbnailWidth));
                    if (_thumbnailWidth != wd && wd > 0)
                    {
                        _buildingLinkThumbnail = true;
                        _thumbnailWidth = wd;
                        RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSizeWidthEvent);
                    }
                }

                if (_pages != null && _images != null)
                {
                    _pages.Clear();
                    BuildPages(_pages);
                    RaisePageCountChangedEvent();
                }
                _buildingLinkThumbnail = false;
            }
        }

        public double ThumbnailWidthSpace
        {
            get { return _thumbnailSpaceWidth; }
            // Only an upper cap is applied here; BuildFormat later clamps into [0,
            // MaxThumbnailWidthSpace], and in fixed layout replaces the value with half the
            // maximum. AdjustImages re-lays the cells on the existing page objects instead of
            // creating new pages.
            set
            {
                if (_buildingFormat)
                    return;
                if (_thumbnailSpaceWidth == value)
                    return;
                _thumbnailSpaceWidth = Math.Min(MaxThumbnailWidthSpace, value);
                if (_pages != null && _images != null)
                    AdjustImages();
            }
        }
 
        public double ThumbnailHeightSpace
        {
            get { return _thumbnailSpaceHeight; }
            // Vertical counterpart of ThumbnailWidthSpace, with the same cap and the same
            // re-layout through AdjustImages.
            set
            {
                if (_buildingFormat)
                    return;
                if (_thumbnailSpaceHeight == value)
                    return;
                _thumbnailSpaceHeight = Math.Min(MaxThumbnailHeightSpace, value);
                if (_pages != null && _images != null)
                    AdjustImages();
            }
        }

        public double BorderWidth
        {
            get { return _borderWidth; }
            // Border linking works like thumbnail linking, with _buildingLinkBorder as the reentry
            // guard. A linked height of exactly 0 is accepted here (>= 0), whereas linked
            // thumbnail sizes must stay above 0. The lower bound of 0 for the border itself is
            // applied later in BuildFormat.
            set
            {
                if (_buildingLinkBorder)
                    return;
                if (_buildingFormat)
                    return;
                if (_borderWidth == value)
                    return;
                double old = value - _borderWidth;
                _borderWidth = Math.Min(MaxBorderWidth, value);

                if (_linkBorder)
                {
                    double hg = Math.Min(_borderHeight + old, MaxBorderHeight);
                    if (_borderHeight != hg && hg >= 0)
                    {
                        _buildingLinkBorder = true;
                        _borderHeight = hg;
                        RaiseDoubleEvent(0, AQPrinterFactory.BorderHeightEvent);
                    }
                }

                if (_pages != null && _images != null)
                    AdjustImages();
                _buildingLinkBorder = false;
            }
        }

        public double BorderHeight
        {
            get { return _borderHeight; }
            // Mirror of BorderWidth; a height change shifts the linked width by the same amount
            // and re-lays the existing pages.
            set
            {
                if (_buildingLinkBorder)
                    return;
                if (_buildingFormat)
                    return;
                if (_borderHeight == value)
                    return;
                double old = value - _borderHeight;
                _borderHeight = Math.Min(MaxBorderHeight, value);

                if (_linkBorder)
                {
                    double wd = Math.Min(_borderWidth + old, MaxBorderWidth);
                    if (_borderWidth != wd && wd >= 0)
                    {
                        _buildingLinkBorder = true;
                        _borderWidth = wd;
                        RaiseDoubleEvent(0, AQPrinterFactory.BorderWidthEvent);
                    }
                }

                if (_pages != null && _images != null)
                    AdjustImages();
                _buildingLinkBorder = false;
            }
        }

        public Color BorderFrameColor
        {
            get { return _borderFrameColor; }
            // Only recolours existing cells; the frame colour is the Border background that shows
            // around the inset image.
            set
            {
                if (_borderFrameColor == value)
                    return;
                _borderFrameColor = value;
                UpdateBorderColors();
            }
        }

        public Color CaptionColor
        {
            get { return _captionColor; }
            // A single new brush is shared by the header, legend and footer of every existing
            // cell; no layout is rebuilt.
            set
            {
                if (_captionColor == value)
                    return;
                _captionColor = value;
                if (_pages == null)
                    return;
                SolidColorBrush cc = new SolidColorBrush(_captionColor);
                foreach (var page in _pages)
                {
                    foreach (var imgCell in page.imageContainer.Children.OfType<AQImageCell>())
                    {
                        imgCell.CellHeader.Foreground = cc;
                        imgCell.CellLegend.Foreground = cc;
                        imgCell.CellFooter.Foreground = cc;
                    }
                }
            }
        }

        public double MarginTop
        {
            get { return _marginTop; }
            // Only the upper limit is applied on entry; CalculateMaxThumbnailSize also raises the
            // value to MinMarginTop during the next rebuild. The same pattern holds for the other
            // three margins.
            set
            {
                if (_buildingFormat)
                    return;
                if (_marginTop == value)
                    return;
                _marginTop = Math.Min(value, MaxMarginTop);
                UpdatePages();
            }
        }

        public double MarginBottom
        {
            get { return _marginBottom; }
            set
            {
                if (_buildingFormat)
                    return;
                if (_marginBottom == value)
                    return;
                _marginBottom = Math.Min(value, MaxMarginBottom);
                UpdatePages();
            }
        }

        public double MarginLeft
        {
            get { return _marginLeft; }
            set
            {
                if (_buildingFormat)
                    return;
                if (_marginLeft == value)
                    return;
                _marginLeft = Math.Min(value, MaxMarginLeft);
                UpdatePages();
            }
        }

        public double MarginRight
        {
            get { return _marginRight; }
            set
            {
                if (_buildingFormat)
                    return;
                if (_marginRight == value)
                    return;
                _marginRight = Math.Min(value, MaxMarginRight);
                UpdatePages();
            }
        }

        /// <summary>
        /// Printer hard margins in the current unit, written only by UpdateHardMargin; they act as
        /// the floor for the user margins.
        /// </summary>
        public double MinMarginTop { get; private set; }

        public double MinMarginLeft { get; private set; }

        public double MinMarginBottom { get; private set; }

        public double MinMarginRight { get; private set; }

        /// <summary>
        /// One eighth of the page dimension on that axis, written by CalculateMaxThumbnailSize;
        /// top/bottom share one value and left/right share another.
        /// </summary>
        public double MaxMarginTop { get; private set; }

        public double MaxMarginLeft { get; private set; }

        public double MaxMarginBottom { get; private set; }

        public double MaxMarginRight { get; private set; }

        /// <summary>
        /// Printable area inside the clamped margins, in the current unit. It is stored only when
        /// CalculateMaxThumbnailSize runs with updateData set, which BuildFormat does.
        /// </summary>
        public double MaxThumbnailWidth { get; private set; }

        public double MaxThumbnailHeight { get; private set; }

        /// <summary>
        /// Largest half-gap per cell side, derived in BuildFormat from the area left over after
        /// placing whole thumbnails.
        /// </summary>
        public double MaxThumbnailWidthSpace { get; private set; }

        public double MaxThumbnailHeightSpace { get; private set; }

        /// <summary>
        /// A quarter of the current thumbnail dimension, recomputed in BuildFormat each time the
        /// thumbnail size is settled.
        /// </summary>
        public double MaxBorderWidth { get; private set; }

        public double MaxBorderHeight { get; private set; }

        /// <summary>
        /// Read-only here; the unit changes only through the PageMediaSize setter.
        /// </summary>
        public UnitMode Unit
        {
            get { return _unit; }
        }

        public int ImageLayout
        {
            get { return _imageLayout; }
            // The layout index selects a preset size from FixedImageSize. The changed event is
            // raised before any rebuild. For CustomImageLayout the fixed-size rebuild is skipped,
            // so the current thumbnail dimensions are not overwritten by a preset.
            set
            {
                if (_buildingFormat)
                    return;
                if (_imageLayout == value)
                    return;
                _imageLayout = value;

                RoutedPropertyChangedEventArgs<int> e = new RoutedPropertyChangedEventArgs<int>(value, value) { RoutedEvent = AQPrinterFactory.ImageLayoutEvent };
                RaiseEvent(e);

                if (CustomImageLayout == _imageLayout)
                    return;
                UpdatePagesUsingFixedLayout();
            }
        }

        /// <summary>
        /// Builds arguments with the same value as old and new; every call in this class passes 0,
        /// so the arguments only signal that something changed.
        /// </summary>
        public void RaiseDoubleEvent(double value, RoutedEvent rout)
        {
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>(value, value) { RoutedEvent = rout };
            RaiseEvent(e);
        }

        /// <summary>
        /// Announces the current _pages count; it must be called after _pages has been rebuilt.
        /// </summary>
        public void RaisePageCountChangedEvent()
        {
            int cnt = _pages.Count;
            RoutedPropertyChangedEventArgs<int> e = new RoutedPropertyChangedEventArgs<int>(cnt, cnt) { RoutedEvent = AQPrinterFactory.PageCountEvent };
            RaiseEvent(e);
        }

        /// <summary>
        /// Does nothing until both collections exist. Otherwise it recreates all preview pages from
        /// scratch, which drops any cell-level state not stored on the image entries.
        /// </summary>
        public void UpdatePages()
        {
            if (_pages == null || _images == null)
                return;
            _pages.Clear();
            BuildPages(_pages);
            RaisePageCountChangedEvent();
        }

        /// <summary>
        /// Forces the thumbnail size back to the preset for the current unit and layout, even when
        /// no images or pages exist yet, so the next build starts from it. ThumbnailSizeChanged is
        /// raised only if the preset differs beyond tolerance from what was held before. Setting
        /// _isFixedLayout lets BuildFormat rotate the tile and derive the spacing itself.
        /// </summary>
        public void UpdatePagesUsingFixedLayout()
        {
            bool idle = false;
            if (!IsEqualUnit(_thumbnailHeight, FixedImageSize.GetHeight(_unit, _imageLayout)) ||
                !IsEqualUnit(_thumbnailWidth, FixedImageSize.GetWidth(_unit, _imageLayout)))
                idle = true;
            _thumbnailHeight = FixedImageSize.GetHeight(_unit, _imageLayout);
            _thumbnailWidth = FixedImageSize.GetWidth(_unit, _imageLayout);
            if (_pages == null || _images == null)
                return;
            _isFixedLayout = true;
            _pages.Clear();
            BuildPages(_pages);
            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSizeEvent);
            _isFixedLayout = true;
            RaisePageCountChangedEvent();
        }

        public bool FitPicture
        {
            get { return _fitPicture; }
            set
            {
                // Uniform shows the whole picture inside the cell, possibly with bars, while
                // UniformToFill fills the cell and crops. Only existing cells are updated;
                // BuildCell reads the flag for new ones.
                if (_fitPicture != value)
                {
                    _fitPicture = value;
                    ApplyFitImage(_pages);
                }
            }
        }

        public int CopiesEachPicture
        {
            get { return _copiesEachPicture; }
            // Values below 1 are stored as 1. If the printer collates by itself, the count goes
            // into the print ticket and the preview shows each picture once. Otherwise the preview
            // lays out images × copies cells. CurrentPrinter and _pages must already exist.
            set
            {
                if (_copiesEachPicture == value)
                    return;
                _copiesEachPicture = value;
                if (_copiesEachPicture < 1)
                    _copiesEachPicture = 1;
                if (CurrentPrinter.SupportCollation())
                    CurrentPrinter.CurrentTicket.CopyCount = _copiesEachPicture;
                _pages.Clear();
                BuildPages(_pages);
                RaisePageCountChangedEvent();
            }
        }

        public bool Collate
        {
            get { return (bool)GetValue(CollateProperty); }
            // Without printer-side collation this only changes the order of the cells. For 2
            // images with 2 copies each, collated order is A B A B and uncollated order is A A B
            // B. When the printer supports collation, the choice is written to the ticket instead.
            set
            {
                if (Collate == value)
                    return;
                SetValue(CollateProperty, value);
                if (CurrentPrinter.SupportCollation())
                    CurrentPrinter.CurrentTicket.Collation = Collate ? Collation.Collated : Collation.Uncollated;
                _pages.Clear();
                BuildPages(_pages);
                RaisePageCountChangedEvent();
            }
        }

        public CaptionMode CaptionMode
        {
            get { return _captionMode; }
            // The caption setters below store a value and restyle the existing cells through
            // UpdatePagesContent. They run even when the value is unchanged and never rebuild the
            // page grid.
            set
            {
                _captionMode = value;
                UpdatePagesContent(_pages);
            }
        }

        public FontFamily CaptionFontFamily
        {
            get { return _textFont; }
            set
            {
                _textFont = value;
                UpdatePagesContent(_pages);
            }
        }

        public bool UsingMedataData
        {
            get { return _textUsingMetadata; }
            // Switches caption text between metadata built by GetMetadataText and the user-typed
            // header, legend and footer. UpdateCaptionWithMetaData rewrites the texts, and the
            // text blocks become read-only while metadata is shown.
            set
            {
                _textUsingMetadata = value;
                UpdateCaptionWithMetaData();
            }
        }

        public bool Bold
        {
            get { return _textBold; }
            set
            {
                _textBold = value;
                UpdatePagesContent(_pages);
            }
        }

        public bool Italic
        {
            get { return _textItalic; }
            set
            {
                _textItalic = value;
                UpdatePagesContent(_pages);
            }
        }

        public bool UnderLine
        {
            get { return _textUnderLine; }
            set
            {
                _textUnderLine = value;
                UpdatePagesContent(_pages);
            }
        }

        public HorizontalAlignment Alignment
        {
            get { return _textAlignment; }
            set
            {
                _textAlignment = value;
                UpdatePagesContent(_pages);
            }
        }

        public int CaptionHeight
        {
            get { return _textSize; }
            // Used directly as FontSize, and also converted by PointsToPixels to offset the legend
            // in SetCellLengendAlign.
            set
            {
                _textSize = value;
                UpdatePagesContent(_pages);
            }
        }

        public bool ReversePages
        {
            get { return _reversePages; }
            // Read by Print to emit the chosen range last page first.
            set { _reversePages = value; }
        }

        public PrintRange PrintRange
        {
            get { return _printRange; }
            set { _printRange = value; }
        }

        public PrintRangeSubset PrintRangeSubset
        {
            get { return _printRangeSubset; }
            set { _printRangeSubset = value; }
        }

        public int PrintRangeBegin
        {
            // Write-only; Print clamps it into the range of built pages, and negative values
            // become 0.
            set { _printRangeBegin = value; }
        }

        public int PrintRangeCount
        {
            // Write-only; Print trims it so the range does not run past the last page. The field
            // defaults to 1.
            set { _printRangeCnt = value; }
        }

        public bool LinkThumbnailSize
        {
            // When on, changing one thumbnail dimension shifts the other by the same amount; see
            // ThumbnailWidth.
            get { return _linkThumbnailSize; }
            set  { _linkThumbnailSize = value; }
        }

        public bool LinkBorder
        {
            // Border counterpart of LinkThumbnailSize; on by default.
            get { return _linkBorder; }
            set { _linkBorder = value; }
        }

        /// <summary>
        /// Replaces both _printers and _pages, then wraps every local print queue in an
        /// AQPrinterModule whose ticket starts in landscape. It returns 0 after a dialog if the
        /// print server or its queue list cannot be obtained. The first printer is adopted by
        /// assigning the field directly, so the CurrentPrinter setter logic (capabilities, event,
        /// margins) does not run here.
        /// </summary>
        public int InstallPrinters()
        {
            _printers = new Collection<AQPrinterModule>();
            _pages = new Collection<AQPrintPage>();
            PrintServer ps;
            try
            {
                ps = new PrintServer();
            }
            catch
            {
                Helper.GetService<IMessageDialogService>().Show("Create PrintServer failed", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                return 0;
            }

            PrintQueueCollection printQueues;
            try
            {
                printQueues = ps.GetPrintQueues();
            }
            catch
            {
                Helper.GetService<IMessageDialogService>().Show("Get printers Queues failed", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                return 0;
            }
            foreach (PrintQueue printQueue in printQueues)
            {
                AQPrinterModule printer = new AQPrinterModule { Factory = this, Printer = printQueue };
                printer.CurrentTicket.PageOrientation = PageOrientation.Landscape;
                _printers.Add(printer);
            }
            if (_currentPrinter == null && _printers.Count() > 0)
            {
                Helper.GetService<IMessageDialogService>().Show("No default printer, set the 1st printer as the default printer.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
                _currentPrinter = _printers.First();
            }
            printQueues.Dispose();
            return _printers.Count();
        }

        public int GetPrinterCount()
        {
            // Number of wrapped print queues, in the order the print server listed them.
            return _printers.Count();
        }

        public AQPrinterModule GetPrinter(int index)
        {
            // Out-of-range indexes, including negatives, return null instead of throwing.
            if (index < 0 || index >= _printers.Count())
                return null;
            return _printers.ElementAt(index);
        }

        /// <summary>
        /// photo count is not page count
        /// </summary>
        /// <returns></returns>
        public int GetPageCount()
        {
            return _pages.Count;
        }

        /// <summary>
        /// Bounds-checked access to the preview pages; null when the index is out of range.
        /// </summary>
        public AQPrintPage GetPage(int index)
        {
            if (index < 0 || index >= _pages.Count())
                return null;
            return _pages.ElementAt(index);
        }

        /// <summary>
        /// Creates one grid cell. The cell's margin is the half-gap on every side, so neighbouring
        /// thumbnails end up twice that far apart. The image is inset inside a Border by the border
        /// pixel sizes, and the Border background shows as the frame. Three caption blocks sit on
        /// top. All pixel sizes come from the latest BuildFormat, so it must have run first.
        /// </summary>
        AQImageCell BuildCell()
        {
            AQImageCell cell = new AQImageCell
            {
                Margin = new Thickness(_thumbnailSpaceWidthPixel, _thumbnailSpaceHeightPixel, _thumbnailSpaceWidthPixel, _thumbnailSpaceHeightPixel)
            };

            Border border = new Border
            {
                BorderThickness = new Thickness(0),
                BorderBrush = null,
                Background = new SolidColorBrush(_borderFrameColor),
            };
            Image img = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Stretch = FitPicture ? Stretch.Uniform : Stretch.UniformToFill,
                Margin = new Thickness(_borderWidthPixel, _borderHeightPixel, _borderWidthPixel, _borderHeightPixel)
            };
            FontWeight weight = FontWeights.Normal;
            if (Bold)
                weight = FontWeights.Bold;
            FontStyle style = FontStyles.Normal;
            if (Italic)
                style = FontStyles.Italic;
            EditableTextBlock tbLegend = new EditableTextBlock
            {
                Foreground = new SolidColorBrush(CaptionColor),
                FontFamily = CaptionFontFamily,
                FontSize = CaptionHeight,
                FontWeight = weight,
                FontStyle = style,
                Underline = UnderLine ? TextDecorations.Underline : null,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // Edits typed into a caption are reported to the owning cell, which keeps the text
            // tied to its AQPrintImage.
            tbLegend.TextChanged += cell.OnLegendTextChanged;
            // Hidden rather than Collapsed, so each caption keeps its place in the cell's layout
            // while switched off; UpdatePagesContent later toggles the same three blocks.
            tbLegend.Visibility = _captionMode == CaptionMode.Legend ? Visibility.Visible : Visibility.Hidden;

            EditableTextBlock tbHeader = new EditableTextBlock
            {
                Foreground = new SolidColorBrush(CaptionColor),
                FontFamily = CaptionFontFamily,
                FontSize = CaptionHeight,
                FontWeight = weight,
                FontStyle = style,
                Underline = UnderLine ? TextDecorations.Underline : null,
                VerticalAlignment = VerticalAlignment.Top
            };
            tbHeader.TextChanged += cell.OnHeaderTextChanged;
            tbHeader.Visibility = _captionMode == CaptionMode.Header ? Visibility.Visible : Visibility.Hidden;

            EditableTextBlock tbFooter = new EditableTextBlock
            {
                Foreground = new SolidColorBrush(CaptionColor),
                FontFamily = CaptionFontFamily,
                FontSize = CaptionHeight,
                FontWeight = weight,
                FontStyle = style,
                Underline = UnderLine ? TextDecorations.Underline : null,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            tbFooter.TextChanged += cell.OnFooterTextChanged;
            tbFooter.Visibility = _captionMode == CaptionMode.Footer ? Visibility.Visible : Visibility.Hidden;

            border.Child = img;
            cell.Children.Add(border);
            cell.Children.Add(tbHeader);
            cell.Children.Add(tbLegend);
            cell.Children.Add(tbFooter);
            cell.CellHeader = tbHeader;
            cell.CellLegend = tbLegend;
            cell.CellFooter = tbFooter;
            cell.CellHeader.IsEnabled = !UsingMedataData;
            cell.CellLegend.IsEnabled = !UsingMedataData;
            cell.CellFooter.IsEnabled = !UsingMedataData;
            cell.CellImage = img;
            cell.Border = border;
            cell.Factory = this;

            return cell;
        }

        /// <summary>
        /// Estimates how many preset tiles fit on a page for a layout, trying the tile both ways
        /// and keeping the orientation that gives more whole tiles. Width and Height of the result
        /// are fractional counts, so callers truncate them. CalculateMaxThumbnailSize(false) still
        /// updates the max and clamped margins and may raise MaxMarginChanged; it only skips
        /// storing the thumbnail maxima.
        /// </summary>
        public Size ThumbnailsRowColumnPerPage(int imageLayout, bool rotate)
        {
            double w = FixedImageSize.GetWidth(this._unit, imageLayout);
            double h = FixedImageSize.GetHeight(this._unit, imageLayout);

            // A preset without a positive size cannot be tiled, so one per page is reported.
            if (w <= 0 || h <= 0)
                return new Size(1, 1);

            Size maxSize = CalculateMaxThumbnailSize(false);
            // Example: an area 10 wide and 6 high with a 3×2 tile gives r1 = (6/3, 10/2) = (2, 5),
            // which is 10 tiles. The swapped tile gives r2 = (3, 3.33), which is 9 whole tiles, so
            // r1 is kept.
            Size r1 = new Size(maxSize.Height / w, maxSize.Width / h);
            Size r2 = new Size(maxSize.Height / h, maxSize.Width / w);
            Size result = r1;
            if ((int)r2.Width * (int)r2.Height > (int)r1.Width * (int)r1.Height)
                result = r2;
            // When rotate is set and the truncated first count exceeds the second, the two counts
            // are swapped so Width is never the larger one.
            if (rotate && (int)result.Width > (int)result.Height)
            {
                r1 = result;
                result.Width = r1.Height;
                result.Height = r1.Width;            
            }
            return result;
        }

        /// <summary>
        /// Whole columns times whole rows, ignoring spacing. For example, an area of 10×6 with a
        /// 3×2 tile gives 3 × 3 = 9.
        /// </summary>
        int ThumbnailsCountPerPage(double tw, double th)
        {
            return (int)(MaxThumbnailWidth / tw) * (int)(MaxThumbnailHeight / th);
        }

        /// <summary>
        /// True when the first image's orientation is the opposite of the tile's, such as a
        /// landscape image and a portrait tile. A square image or a square tile never counts as
        /// rotated. _images must be non-empty.
        /// </summary>
        bool IsFirstImageRotated(double tw, double th)
        {
            BitmapSource img = _images[0].Image;
            if (((img.Width > img.Height) && (tw < th)) || ((img.Width < img.Height) && (tw > th)))
                return true;
            return false;
        }

        /// <summary>
        /// update MaxMarginTop, MaxMarginLeft, MaxMarginBottom, MaxMarginRight, MarginBottom, MarginTop, MarginRight, MarginLeft
        /// MaxThumbnailWidth, MaxThumbnailHeight
        /// calc _marginBPixel, _marginTPixel, _marginRPixel, _marginLPixel
        /// </summary>
        /// <returns></returns>
        System.Windows.Size CalculateMaxThumbnailSize(bool updateData)
        {
            bool idle = false;
            // Page size is in device-independent pixels; width and height swap in landscape so the
            // rest works on the sheet as it is placed.
            double w = _pageOrient == PageOrientation.Portrait ? _currentPrinter.PageSize.Width.Value : _currentPrinter.PageSize.Height.Value;
            double h = _pageOrient == PageOrientation.Portrait ? _currentPrinter.PageSize.Height.Value : _currentPrinter.PageSize.Width.Value;
            double mw = w / 8; //25%*50% * 2(left margin + right margin)
            double mh = h / 8; //25%*50% * 2(top margin + bottom margin)
            // Example: a page 793.7 px wide allows 793.7 / 8 ≈ 99.2 px per side, which is about
            // 2.625 cm as the maximum left and right margin.
            double mTB = ConvertPixelToUnit(mh);
            double mLR = ConvertPixelToUnit(mw);
            if (!IsEqualUnit(MaxMarginTop, mTB) ||
                !IsEqualUnit(MaxMarginBottom, mTB) ||
                !IsEqualUnit(MaxMarginLeft, mLR) ||
                !IsEqualUnit(MaxMarginRight, mLR))
                idle = true;
            MaxMarginTop = MaxMarginBottom = mTB;
            MaxMarginLeft = MaxMarginRight = mLR;
            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.MaxMarginEvent);

            // The cap is applied before the floor, so if a hard margin exceeds the one-eighth cap,
            // the hard margin wins. The clamped values replace the stored margins, but
            // MarginChanged is raised only when updateData is set.
            double btm = Math.Max(MinMarginBottom, Math.Min(_marginBottom, MaxMarginBottom));
            double tp = Math.Max(MinMarginTop, Math.Min(_marginTop, MaxMarginTop));
            double rt = Math.Max(MinMarginRight, Math.Min(_marginRight, MaxMarginRight));
            double lt = Math.Max(MinMarginLeft, Math.Min(_marginLeft, MaxMarginLeft));   
            
            idle = false;
            if (!IsEqualUnit(btm, _marginBottom) ||
                !IsEqualUnit(tp, _marginTop) ||
                !IsEqualUnit(rt, _marginRight) ||
                !IsEqualUnit(lt, _marginLeft))
                idle = true;
            _marginBottom = btm;
            _marginTop = tp;
            _marginRight = rt;
            _marginLeft = lt;
            if (updateData)
                if (idle)
                    RaiseDoubleEvent(0, AQPrinterFactory.MarginEvent);
            
            _marginBPixel = ConvertUnitToPixel(_marginBottom);
            _marginTPixel = ConvertUnitToPixel(_marginTop);
            _marginRPixel = ConvertUnitToPixel(_marginRight);
            _marginLPixel = ConvertUnitToPixel(_marginLeft);
            // A 0.05 px slack is added to the printable size. When a tile exactly fills the area,
            // (int)(Max / tile) in BuildFormat then does not truncate one short. Example: 793.7 px
            // with 0.5 cm margins (18.9 px each) gives 755.95 px, about 20.0 cm.
            double wpx = w - (_marginLPixel + _marginRPixel) + 0.05;
            double hpx = h - (_marginTPixel + _marginBPixel) + 0.05;
            double wu = ConvertPixelToUnit(wpx);
            double hu = ConvertPixelToUnit(hpx);
            idle = false;
            if (!IsEqualUnit(wu, MaxThumbnailWidth) ||
                !IsEqualUnit(hu, MaxThumbnailHeight))
                idle = true;
            // The maxima and their event are updated only in updateData mode, while the computed
            // size is always returned. Callers asking for an estimate therefore leave
            // MaxThumbnailWidth and MaxThumbnailHeight untouched.
            if (updateData)
            {
                MaxThumbnailWidth = wu; 
                MaxThumbnailHeight = hu;
            }
            if (updateData)
                if (idle)
                    RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSizeMaxEvent);
            return new System.Windows.Size(wu, hu);
        }

        /// <summary>
        /// thumbnail space means half of space
        /// </summary>
        void BuildFormat()
        {
            // Does nothing until a printer with a page size and at least one image exist. The
            // layout is settled in a fixed order: printable area, tile size (and rotation in fixed
            // layout), grid, border limits, then spacing. Each later step depends on the earlier
            // ones, and each change beyond tolerance raises its event. The results are left in
            // _column, _row and the pixel fields for BuildCell and the page builders.
            if (_currentPrinter == null || _currentPrinter.PageSize == null)
                return;
            if (_images.Count < 1)
                return;

            bool idle = false;
            CalculateMaxThumbnailSize(true);
            //match fixed layout
            if (_isFixedLayout)
            {
                _thumbnailWidth = FixedImageSize.GetWidth(_unit, _imageLayout);
                _thumbnailHeight = FixedImageSize.GetHeight(_unit, _imageLayout);
                // A preset that overflows one side but fits when turned is swapped. Example: an
                // area of 20 wide and 13 high with a 10×15 preset has height 15 > 13, yet 15 ≤ 20
                // and 10 ≤ 13, so the tile becomes 15×10. The add/subtract sequence swaps the two
                // values without a temporary.
                if ((_thumbnailHeight > MaxThumbnailHeight && _thumbnailHeight <= MaxThumbnailWidth && _thumbnailWidth <= MaxThumbnailHeight) ||
                    (_thumbnailWidth > MaxThumbnailWidth && _thumbnailWidth <= MaxThumbnailHeight && _thumbnailHeight <= MaxThumbnailWidth))
                {
                    _thumbnailWidth += _thumbnailHeight;
                    _thumbnailHeight = _thumbnailWidth - _thumbnailHeight;
                    _thumbnailWidth -= _thumbnailHeight;
                }
            }
            double ht = Math.Max(0, Math.Min(_thumbnailHeight, MaxThumbnailHeight));
            double wd = Math.Max(0, Math.Min(_thumbnailWidth, MaxThumbnailWidth));
            // The initial -1 sizes (or any non-positive size) mean "not chosen", and the tile
            // becomes the whole printable area, giving one picture per page.
            if (_thumbnailHeight <= 0 || _thumbnailWidth <= 0)
            {
                ht = MaxThumbnailHeight;
                wd = MaxThumbnailWidth;
            }
            // Cells to place: images × copies, or one per image when the printer makes the copies
            // itself.
            int total = _images.Count * CopiesEachPicture;
            if (CurrentPrinter.SupportCollation())
                total = _images.Count;

            if (_isFixedLayout)
            {
                bool rotateOneImage = false;
                int countPerPage1 = ThumbnailsCountPerPage(wd, ht);
                int countPerPage2 = ThumbnailsCountPerPage(ht, wd);
                // The four gaps are the space left over in width and height with the tile as is,
                // and with the tile turned. The rotation rules below compare them.
                double gapWidthPerRow = MaxThumbnailWidth - (int)(MaxThumbnailWidth / wd) * wd;
                double gapHeightRowBefore = MaxThumbnailWidth - (int)(MaxThumbnailWidth / ht) * ht;
                double gapWidthPerColumn = MaxThumbnailHeight - (int)(MaxThumbnailHeight / ht) * ht;
                double gapHeightColumnBefore = MaxThumbnailHeight - (int)(MaxThumbnailHeight / wd) * wd;

                // The tile is turned in three cases. First, when the first image's orientation
                // mismatches the tile, the turned tile holds every cell on one page, and either
                // there is one cell or the turned leftovers are more than half the unturned ones
                // on both axes. Second, when there are more cells than fit unturned and turning
                // fits more. Third, when both fit equally, at least two turned tiles fit across,
                // and turning leaves much more room on one axis without losing over half on the
                // other.
                if (IsFirstImageRotated(wd, ht) && countPerPage2 >= total &&
                    (total < 2 || ((gapHeightRowBefore * 2) > gapWidthPerRow && (gapHeightColumnBefore * 2) > gapWidthPerColumn)))     //fit page and rotate with better space
                    rotateOneImage = true;
                else if (total > countPerPage1 && countPerPage2 > countPerPage1)
                    rotateOneImage = true;
                else if (countPerPage2 == countPerPage1 && MaxThumbnailWidth / ht >= 2)
                    if ((gapHeightRowBefore > gapWidthPerRow * 2 && gapHeightColumnBefore * 2 > gapWidthPerColumn) ||
                        (gapHeightColumnBefore > gapWidthPerColumn * 2 && gapHeightRowBefore * 2 > gapWidthPerRow))
                        rotateOneImage = true;
                // Example of the second case: an area of 10 wide and 6 high with a 3×4 tile fits 3
                // × 1 = 3 cells; turned to 4×3 it fits 2 × 2 = 4. With 4 cells the tile becomes
                // 4×3.
                if (rotateOneImage)
                {
                    wd = wd + ht;
                    ht = wd - ht;
                    wd = wd - ht;
                }
            }

            int maxColumn = 1;
            int maxRow = 1;
            // In fixed layout only whole tiles are counted and the spacing is derived afterwards.
            // One column is dropped when the cells still fit with one fewer column and less than
            // one unit of width would otherwise be left over.
            if (_isFixedLayout)
            {
                if (wd > 0)
                    maxColumn = Math.Max(1, (int)(MaxThumbnailWidth / wd));
                if (ht > 0)
                    maxRow = Math.Max(1, (int)(MaxThumbnailHeight / ht));
                if (total <= (maxColumn - 1) * maxRow && (MaxThumbnailWidth - wd * maxColumn) < 1 && maxColumn > 1)
                    maxColumn--;
            }
            else
            {
                // In custom layout each column also needs the spacing value. Example: width 20
                // with a 4.8 tile and 0.2 spacing gives (int)(20 / 5) = 4 columns.
                if (wd > 0)
                    maxColumn = Math.Max(1, (int)((MaxThumbnailWidth) / (wd + _thumbnailSpaceWidth)));
                if (ht > 0)
                    maxRow = Math.Max(1, (int)((MaxThumbnailHeight) / (ht + _thumbnailSpaceHeight)));
            }
            _column = maxColumn;
            _row = maxRow;
            // Rows are removed while the cells still fit without the last row. With a single row,
            // columns are then reduced to the cell count. Example: 3 cells in a 4×3 grid give 4×2,
            // then 4×1, then 3×1.
            while (total <= _column * (_row - 1))
                _row--;
            if (_row == 1)
                while (total < _column)
                    _column--;

            //seek thumbnail
            if (!IsEqualUnit(ht, _thumbnailHeight) ||
                !IsEqualUnit(wd, _thumbnailWidth))
            {
                idle = true;
            }
            // The settled tile is stored after the comparison so the event reflects a real change;
            // ThumbnailWidth and ThumbnailHeight now return these values.
            _thumbnailHeight = ht;
            _thumbnailWidth = wd;

            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSizeEvent);
            _thumbnailHeightPixel = ConvertUnitToPixel(_thumbnailHeight);
            _thumbnailWidthPixel = ConvertUnitToPixel(_thumbnailWidth);

            //seek border
            double mht = this._thumbnailHeight / 4;
            // The border may take at most a quarter of the tile on each axis, so the picture
            // always keeps at least half of the cell.
            double mwd = this._thumbnailWidth / 4;
            idle = false;
            if (!IsEqualUnit(mht, MaxBorderHeight) ||
                !IsEqualUnit(mwd, MaxBorderWidth))
                idle = true;
            MaxBorderHeight = mht;
            MaxBorderWidth = mwd;

            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.BorderMaxEvent);
            // The user border is clamped into [0, max] here, which supplies the lower bound the
            // setters leave out.
            double borderh = Math.Max(0, Math.Min(_borderHeight, MaxBorderHeight));
            double borderw = Math.Max(0, Math.Min(_borderWidth, MaxBorderWidth));

            idle = false;
            if (!IsEqualUnit(borderh, _borderHeight) ||
                !IsEqualUnit(borderw, _borderWidth))
                idle = true;

            this._borderHeight = borderh;
            this._borderWidth = borderw;

            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.BorderEvent);
            this._borderHeightPixel = Math.Max(0, ConvertUnitToPixel(_borderHeight));
            this._borderWidthPixel = Math.Max(0, ConvertUnitToPixel(_borderWidth));

            //update space
            _thumbnailSpaceHeightPixel = (ConvertUnitToPixel(MaxThumbnailHeight) - _thumbnailHeightPixel * _row) / (_row * 2);
            // The height left over after the rows of tiles is split into a half-gap above and
            // below each row. Example: 500 px of height with three 150 px rows gives (500 − 450) /
            // 6 ≈ 8.33 px per side, so the cells sit 16.67 px apart and 8.33 px from the edges.
            _thumbnailSpaceWidthPixel = (ConvertUnitToPixel(MaxThumbnailWidth) - _thumbnailWidthPixel * _column) / (_column * 2);

            //update thumbnail space data
            double spaceHeight = ConvertPixelToUnit(_thumbnailSpaceHeightPixel);
            double spaceWidth = ConvertPixelToUnit(_thumbnailSpaceWidthPixel);

            idle = false;
            if (!IsEqualUnit(spaceHeight, MaxThumbnailHeightSpace) ||
                !IsEqualUnit(spaceWidth, MaxThumbnailWidthSpace))
                idle = true;
            MaxThumbnailHeightSpace = spaceHeight;
            MaxThumbnailWidthSpace = spaceWidth;

            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSpaceMaxEvent);

            // The user half-gap is clamped into [0, max]; fixed layout ignores it and uses half
            // the maximum. The pixel fields computed just above only served to find the maximum
            // and are overwritten from the final values.
            double thumbH = Math.Max(0, Math.Min(this._thumbnailSpaceHeight, this.MaxThumbnailHeightSpace));
            double thumbW = Math.Max(0, Math.Min(this._thumbnailSpaceWidth, this.MaxThumbnailWidthSpace));
            if (this._isFixedLayout)
            {
                thumbH = this.MaxThumbnailHeightSpace / 2;
                thumbW = this.MaxThumbnailWidthSpace / 2;
            }


            idle = false;
            if (!IsEqualUnit(thumbH, _thumbnailSpaceHeight) ||
                !IsEqualUnit(thumbW, _thumbnailSpaceWidth))
                idle = true;

            _thumbnailSpaceHeight = thumbH;
            _thumbnailSpaceWidth = thumbW;

            if (idle)
                RaiseDoubleEvent(0, AQPrinterFactory.ThumbnailSpaceEvent);
            _thumbnailSpaceHeightPixel = ConvertUnitToPixel(_thumbnailSpaceHeight);
            _thumbnailSpaceWidthPixel = ConvertUnitToPixel(_thumbnailSpaceWidth);
        }

        /// <summary>
        /// Re-lays cells after a spacing or border change without creating pages. It re-runs
        /// BuildFormat, resets each page's margins and grid definitions, clears the cells, and
        /// rebuilds them into the same page objects. _buildingFormat is set before BuildFormat so
        /// that property writes from handlers of the events raised there are ignored. The page
        /// count is not re-announced.
        /// </summary>
        void AdjustImages()
        {
            if (_currentPrinter == null)
                return;
            if (_buildingFormat)
                return;
            _buildingFormat = true;
            BuildFormat();

            if (_column <= 0 || _row <= 0)
            {
                _buildingFormat = false;
                return;
            }
            // Equal star weights give every column and row the same share; the actual value 1/n
            // only needs to be the same for all of them.
            double wd = 1.0 / _column;
            double ht = 1.0 / _row;

            int cnt = _pages.Count;
            for (int i = 0; i < cnt; ++i)
            {
                AQPrintPage curPage = _pages[i];
                curPage.imageContainer.Margin = new Thickness(_marginLPixel, _marginTPixel, _marginRPixel, _marginBPixel);
                curPage.rtFrame.Margin = new Thickness(_marginLPixel, _marginTPixel, _marginRPixel, _marginBPixel);

                curPage.imageContainer.ColumnDefinitions.Clear();
                for (int j = 0; j < _column; ++j)
                {
                    ColumnDefinition column = new ColumnDefinition { Width = new GridLength(wd, GridUnitType.Star) };
                    curPage.imageContainer.ColumnDefinitions.Add(column);
                }
                curPage.imageContainer.RowDefinitions.Clear();
                for (int j = 0; j < _row; ++j)
                {
                    RowDefinition row = new RowDefinition { Height = new GridLength(ht, GridUnitType.Star) };
                    curPage.imageContainer.RowDefinitions.Add(row);
                }
                curPage.imageContainer.Children.Clear();
            }

            //add images
            int size = _images.Count * CopiesEachPicture;
            if (CurrentPrinter.SupportCollation())
                size = _images.Count;
            int totalPerPage = _column * _row;
            for (int n = 0; n < size; ++n)
            {
                // Cells fill each page row by row. Example: with 3 columns and 2 rows (6 per
                // page), n = 7 lands on page 1 at position 1, which is column 1 of row 0.
                int curPagePos = n / totalPerPage;
                AQPrintPage curPage = _pages.ElementAt(curPagePos);
                int posInPage = n % totalPerPage;
                int x = 0, y = 0;
                x = posInPage % _column;
                y = (posInPage - x) / _column;

                AQImageCell cell = BuildCell();
                // Picks the image for cell n as in BuildPages: one image per cell with printer
                // collation, n modulo image count when collated, and n divided by the copy count
                // otherwise.
                int imgPos = n / CopiesEachPicture;
                if (CurrentPrinter.SupportCollation())
                    imgPos = n;
                else if (Collate)
                    imgPos = n % _images.Count;
                BitmapSource bitmapsrc = _images.ElementAt(imgPos).Image;
                cell.AQPrintImage = _images.ElementAt(imgPos);
                cell.CellHeader.MouseLeftButtonDown += curPage.TextBoxMouseDoubleClick;
                cell.CellLegend.MouseLeftButtonDown += curPage.TextBoxMouseDoubleClick;
                cell.CellFooter.MouseLeftButtonDown += curPage.TextBoxMouseDoubleClick;
                cell.CellHeader.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Header;
                cell.CellHeader.IsEnabled = !UsingMedataData;
                cell.CellLegend.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Legend;
                cell.CellLegend.IsEnabled = !UsingMedataData;
                cell.CellFooter.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Footer;
                cell.CellFooter.IsEnabled = !UsingMedataData;
                cell.CellImage.Source = bitmapsrc;
                bool hwImage = bitmapsrc.Width > bitmapsrc.Height;
                bool hwThumbnail = ThumbnailWidth > ThumbnailHeight;
                // A picture whose landscape/portrait orientation differs from the tile is turned
                // −90° with a LayoutTransform, so layout measures the turned bounds. The captions
                // get the same turn plus a shift of the pixel difference between tile width and
                // height. Square pictures count as portrait in this test.
                if (hwImage != hwThumbnail)
                {
                    RotateTransform rotateTransform = new RotateTransform(-90);
                    cell.CellImage.LayoutTransform = rotateTransform;
                    double wdTranslate = _thumbnailWidthPixel - _thumbnailHeightPixel;     //cause the top corner 
                    TranslateTransform tranTransform = new TranslateTransform(wdTranslate, 0);
                    TransformGroup groupTransform = new TransformGroup();
                    groupTransform.Children.Add(rotateTransform);
                    groupTransform.Children.Add(tranTransform);
                    cell.CellHeader.LayoutTransform = groupTransform;
                    cell.CellLegend.LayoutTransform = groupTransform;
                    cell.CellFooter.LayoutTransform = groupTransform;
                    cell.Rotated = true;
                }
                else
                {
                    cell.CellHeader.LayoutTransform = null;
                    cell.CellLegend.LayoutTransform = null;
                    cell.CellFooter.LayoutTransform = null;
                    cell.CellImage.LayoutTransform = null;
                    cell.Rotated = false;
                }

                SetCellLengendAlign(cell);

                curPage.imageContainer.Children.Add(cell);
                Grid.SetColumn(cell, x);
                Grid.SetRow(cell, y);
            }
            _buildingFormat = false;
        }

        /// <summary>
        /// 72 points per inch and 96 pixels per inch, so 12 points gives 16 px.
        /// </summary>
        public static double PointsToPixels(double points)
        {
            return points * MonitorDpi / 72;
        }

        /// <summary>
        /// For a turned cell the text runs bottom to top, so the horizontal Alignment choice
        /// becomes a vertical position: Left maps to Bottom, Center to Center, anything else to
        /// Top. The header sits on the left edge and the legend and footer on the right. Unturned
        /// cells put the header at the top and the legend and footer at the bottom, using Alignment
        /// horizontally.
        /// </summary>
        void SetCellLengendAlign(AQImageCell cell)
        {
            if (cell.Rotated)
            {
                cell.CellHeader.HorizontalAlignment = HorizontalAlignment.Left;
                cell.CellLegend.HorizontalAlignment = HorizontalAlignment.Right;
                cell.CellFooter.HorizontalAlignment = HorizontalAlignment.Right;
                if (this.Alignment == HorizontalAlignment.Left)
                {
                    cell.CellHeader.VerticalAlignment = VerticalAlignment.Bottom;
                    cell.CellLegend.VerticalAlignment = VerticalAlignment.Bottom;
                    cell.CellFooter.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else if (this.Alignment == HorizontalAlignment.Center)
                {
                    cell.CellHeader.VerticalAlignment = VerticalAlignment.Center;
                    cell.CellLegend.VerticalAlignment = VerticalAlignment.Center;
                    cell.CellFooter.VerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    cell.CellHeader.VerticalAlignment = VerticalAlignment.Top;
                    cell.CellLegend.VerticalAlignment = VerticalAlignment.Top;
                    cell.CellFooter.VerticalAlignment = VerticalAlignment.Top;
                }
            }
            else
            {
                cell.CellHeader.VerticalAlignment = VerticalAlignment.Top;
                cell.CellLegend.VerticalAlignment = VerticalAlignment.Bottom;
                cell.CellFooter.VerticalAlignment = VerticalAlignment.Bottom;

                cell.CellHeader.HorizontalAlignment = this.Alignment;
                cell.CellLegend.HorizontalAlignment = this.Alignment;
                cell.CellFooter.HorizontalAlignment = this.Alignment;
            }
            // The negative margin of one text height pushes the legend past the cell edge, to the
            // right for turned cells and below for others. For example, a size of 24 gives 32 px.
            cell.CellLegend.Margin = cell.Rotated ? new Thickness(0, 0, -PointsToPixels(_textSize), 0) : new Thickness(0, 0, 0, -PointsToPixels(_textSize));
        }

        /// <summary>
        /// Appends pages to the collection it is given. The preview callers clear _pages first, and
        /// Print passes a fresh one. Off the UI thread it only queues itself on the dispatcher and
        /// returns the current count before anything is built. It returns 0 without adding pages
        /// when there is no printer, no image, or an empty grid.
        /// </summary>
        int BuildPages(Collection<AQPrintPage> pages)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new BuildPagesDelegate(this.BuildPages), pages);
                return pages.Count;
            }

            if (_currentPrinter == null)
                return 0;
            if (_images.Count < 1)
                return 0;

            // This also covers handlers of BuildFormat events that ask for a rebuild. The count
            // returned is always that of _pages, even when a different collection was passed.
            if (_buildingFormat)     //in case BuildPages  in AdjustImages
                return _pages.Count;
            _buildingFormat = true;

            BuildFormat();

            int size = _images.Count * CopiesEachPicture;
            if (CurrentPrinter.SupportCollation())
                size = _images.Count;
            int totalPerPage = _column * _row;
            if (totalPerPage <= 0)      //in case DivideByZeroException
            {
                _buildingFormat = false;
                return 0;
            }
            // Rounds up. Example: 7 images × 2 copies without printer collation is 14 cells; a 3×2
            // grid holds 6 per page, giving 2 full pages plus 1, so 3 pages.
            int countPages = size / totalPerPage;
            if (size % totalPerPage != 0)
                countPages++;
            double wd = 1.0 / _column;
            double ht = 1.0 / _row;

            for (int j = 0; j < countPages; j++)
            {
                try
                {
                    #region create pages
                    AQPrintPage page = new AQPrintPage
                    {
                        Margin = new Thickness(0, 0, 0, 0)
                    };
                    // The drop shadow only decorates the preview; Print removes it before handing
                    // pages to the printer.
                    var dropShadowEffect = new DropShadowEffect
                        {
                            Color = Colors.DarkGray,
                            Opacity = 0.5,
                            ShadowDepth = 5
                        };
                    page.Effect = dropShadowEffect;

                    // The page element takes the sheet's pixel size in the chosen orientation; the
                    // image grid and the frame are inset by the margin pixels from BuildFormat.
                    page.Width = this._pageOrient == PageOrientation.Portrait ? CurrentPrinter.PageSize.Width.Value : CurrentPrinter.PageSize.Height.Value;
                    page.Height = this._pageOrient == PageOrientation.Portrait ? CurrentPrinter.PageSize.Height.Value : CurrentPrinter.PageSize.Width.Value;

                    page.imageContainer.Margin = new Thickness(_marginLPixel, _marginTPixel, _marginRPixel, _marginBPixel);
                    page.rtFrame.Margin = new Thickness(_marginLPixel, _marginTPixel, _marginRPixel, _marginBPixel);

                    for (int i = 0; i < _column; i++)
                    {
                        ColumnDefinition columnDef = new ColumnDefinition { Width = new GridLength(wd, GridUnitType.Star) };
                        page.imageContainer.ColumnDefinitions.Add(columnDef);
                    }
                    for (int i = 0; i < _row; i++)
                    {
                        RowDefinition rowDef = new RowDefinition { Height = new GridLength(ht, GridUnitType.Star) };
                        page.imageContainer.RowDefinitions.Add(rowDef);
                    }
                    pages.Add(page);

                    #endregion
                }
                catch
                {
                    // If a page cannot be created, no further pages are made; the cell loop stops
                    // when it reaches a page that does not exist.
                    break;
                }
            }
            for (int n = 0; n < size; n++)
            {
                try
                {
                    int curPagePos = n / totalPerPage;
                    if (curPagePos >= pages.Count)
                        break;
                    AQPrintPage page = pages.ElementAt(curPagePos);
                    int posInPage = n % totalPerPage;
                    int x = 0, y = 0;
                    x = posInPage % _column;
                    y = (posInPage - x) / _column;

                    AQImageCell cell = BuildCell();
                    // Example: images A and B with 2 copies and no printer collation. Uncollated
                    // uses n / 2 and gives A A B B; collated uses n % 2 and gives A B A B.
                    int imgPos = n / CopiesEachPicture;
                    if (CurrentPrinter.SupportCollation())
                        imgPos = n;
                    else if (Collate)
                        imgPos = n % _images.Count;
                    BitmapSource bitmapsrc = _images.ElementAt(imgPos).Image;
                    cell.AQPrintImage = _images.ElementAt(imgPos);
                    // Each caption forwards left clicks to its page's TextBoxMouseDoubleClick
                    // handler.
                    cell.CellHeader.MouseLeftButtonDown += page.TextBoxMouseDoubleClick;
                    cell.CellLegend.MouseLeftButtonDown += page.TextBoxMouseDoubleClick;
                    cell.CellFooter.MouseLeftButtonDown += page.TextBoxMouseDoubleClick;

                    {
                        cell.CellHeader.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Header;
                        cell.CellLegend.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Legend;
                        cell.CellFooter.Text = UsingMedataData ? GetMetadataText(_images.ElementAt(imgPos)) : _images.ElementAt(imgPos).Footer;
                        cell.CellHeader.IsEnabled = !UsingMedataData;
                        cell.CellLegend.IsEnabled = !UsingMedataData;
                        cell.CellFooter.IsEnabled = !UsingMedataData;
                    }

                    cell.CellImage.Source = bitmapsrc;

                    bool hwImage = bitmapsrc.Width > bitmapsrc.Height;
                    bool hwThumbnail = ThumbnailWidth > ThumbnailHeight;
                    if (hwImage != hwThumbnail)
                    {
                        RotateTransform rotateTransform = new RotateTransform(-90);
                        cell.CellImage.LayoutTransform = rotateTransform;
                        double wdTranslate = _thumbnailWidthPixel - _thumbnailHeightPixel;     //cause the top corner 
                        TranslateTransform tranTransform = new TranslateTransform(wdTranslate, 0);
                        TransformGroup groupTransform = new TransformGroup();
                        groupTransform.Children.Add(rotateTransform);
                        groupTransform.Children.Add(tranTransform);
                        cell.CellHeader.LayoutTransform = groupTransform;
                        cell.CellLegend.LayoutTransform = groupTransform;
                        cell.CellFooter.LayoutTransform = groupTransform;
                        cell.Rotated = true;
                    }
                    else
                    {
                        cell.CellHeader.LayoutTransform = null;
                        cell.CellLegend.LayoutTransform = null;
                        cell.CellFooter.LayoutTransform = null;
                        cell.CellImage.LayoutTransform = null;
                        cell.Rotated = false;
                    }		

                    SetCellLengendAlign(cell);

                    page.imageContainer.Children.Add(cell);
                    Grid.SetColumn(cell, x);
                    Grid.SetRow(cell, y);
                }
                catch
                {
                    // If filling a cell fails, that cell's page and all pages after it are
                    // removed, and the remaining cells are dropped. Only complete pages before the
                    // failure survive.
                    int pos = n / totalPerPage;
                    while (pos < pages.Count)
                        pages.RemoveAt(pos);
                    break;
                }
            }

            // Applies the caption mode, fonts, editability and alignment to the new cells before
            // the guard is released.
            UpdatePagesContent(pages);
            _buildingFormat = false;
            return pages.Count;
        }

        /// <summary>
        /// Stores the edited text on every image entry matching by reference. Unless metadata mode
        /// is on, the text is copied to every other cell showing the same image, such as other
        /// copies. Cells whose text already matches are skipped, so the text change they would
        /// raise does not start another round. Cast assumes the grids hold only cells, which is all
        /// the page builders add.
        /// </summary>
        public void OnCellLegendChanged(AQPrintImage img, string text)
        {
            foreach (AQPrintImage image in _images.Where(image => image == img))
                image.Legend = text;

            if (_textUsingMetadata)
                return;
            foreach (AQImageCell imgCell in _pages.SelectMany(page => page.imageContainer.Children.Cast<AQImageCell>()))
            {
                if (imgCell.AQPrintImage == img && imgCell.CellLegend.Text != text)
                    imgCell.CellLegend.Text = text;
            }
        }

        /// <summary>
        /// Header counterpart of OnCellLegendChanged; it keeps all copies of the image showing the
        /// same header.
        /// </summary>
        public void OnCellHeaderChanged(AQPrintImage img, string text)
        {
            foreach (AQPrintImage image in _images.Where(image => image == img))
                image.Header = text;

            if (_textUsingMetadata)
                return;
            foreach (AQImageCell imgCell in _pages.SelectMany(page => page.imageContainer.Children.Cast<AQImageCell>()))
            {
                if (imgCell.AQPrintImage == img && imgCell.CellHeader.Text != text)
                    imgCell.CellHeader.Text = text;
            }
        }

        /// <summary>
        /// Footer counterpart of OnCellLegendChanged.
        /// </summary>
        public void OnCellFooterChanged(AQPrintImage img, string text)
        {
            foreach (AQPrintImage image in _images.Where(image => image == img))
                image.Footer = text;

            if (_textUsingMetadata)
                return;
            foreach (AQImageCell imgCell in _pages.SelectMany(page => page.imageContainer.Children.Cast<AQImageCell>()))
            {
                if (imgCell.AQPrintImage == img && imgCell.CellFooter.Text != text)
                    imgCell.CellFooter.Text = text;
            }
        }

        /// <summary>
        /// Applies the FitPicture choice to every cell of the given pages; same Stretch mapping as
        /// in BuildCell.
        /// </summary>
        void ApplyFitImage(IEnumerable<AQPrintPage> pages)
        {
            Stretch s = Stretch.UniformToFill;
            if (this.FitPicture)
                s = Stretch.Uniform;

            foreach (AQImageCell imgCell in pages.SelectMany(page => page.imageContainer.Children.Cast<AQImageCell>()))
            {
                imgCell.CellImage.Stretch = s;
            }
        }

        /// <summary>
        /// The frame is the Border background around the inset image, so the brush is cleared and
        /// the background is replaced in every preview cell.
        /// </summary>
        void UpdateBorderColors()
        {
            if (_pages == null)
                return;
            SolidColorBrush cc = new SolidColorBrush(_borderFrameColor);
            foreach (AQImageCell imgCell in _pages.SelectMany(page => page.imageContainer.Children.Cast<AQImageCell>()))
            {
                imgCell.Border.BorderBrush = null;
                imgCell.Border.Background = cc;
            }
        }

        /// <summary>
        /// Returns the file name without directory and extension, for example "C:\pics\beach.jpg"
        /// gives "beach". If there is no extension, or the name is nothing but its extension, the
        /// input string is returned unchanged, directory included.
        /// </summary>
        public string GetShortName(string filename)
        {
            string fileShort = Path.GetFileName(filename);
            string extension = Path.GetExtension(filename);
            string nameDisplay = filename;
            if (!String.IsNullOrEmpty(extension))
                if (extension.Length < fileShort.Length)
                    nameDisplay = fileShort.Substring(0, fileShort.Length - extension.Length);

            return nameDisplay;
        }

        /// <summary>
        /// Encodes the source to BMP in memory and decodes it again as a BitmapImage from a copy of
        /// the bytes. OnLoad reads the data at EndInit, so the encoder stream can be closed at
        /// once. The result is frozen so any thread can read it.
        /// </summary>
        public static BitmapImage BitmapSourceToBitmapImage(BitmapSource bitmapSource)
        {
            BmpBitmapEncoder bbEncoder = new BmpBitmapEncoder();
            MemoryStream memStream = new MemoryStream();
            BitmapImage bitmapImage = new BitmapImage();
            bbEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            bbEncoder.Save(memStream);
            bitmapImage.BeginInit();
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = new MemoryStream(memStream.ToArray());
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            memStream.Close();
            memStream.Dispose();

            return bitmapImage;
        }
        /// <returns>AQPrintImage for add meta and create thumb</returns>
        private AQPrintImage ImportImage(string filename, BitmapSource thumbnail, Metadata meta)
        {
            AQPrintImage img = new AQPrintImage { FileName = filename, Image = thumbnail, Meta = meta };
            _images.Add(img);
            GetShortName(filename);
            return img;
        }

        /// <returns>AQPrintImage for add meta and create thumb</returns>
        private AQPrintImage ImportImage(string filename)
        {
            bool extTest = true;
            try
            {
                FileTypesService fts = new FileTypesService();
                Dictionary<string, FileType> fileTypes = fts.FileTypesDictionary;

                var fileExtension = Path.GetExtension(filename);

                // support for '.tmp'
                if (fileExtension == ".tmp")
                    fileExtension = Path.GetExtension(filename.Remove(filename.Length - 4));

                FileType fileType;
                if (!string.IsNullOrEmpty(fileExtension) && fileTypes.TryGetValue(fileExtension, out fileType))
                {
                    FileTypeThumbnailMetadataResult ftr;
                    using (var fileSource = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 8192))
                        ftr = fileType.LoadThumbnailMetadata(fileSource, true);

                    AQPrintImage result = ImportImage(filename, ftr.Thumbnail, Metadata.FromBitmapMetadata(ftr.Metadata));
                    result.IsThumbnail = true;
                    return result;
                }
                // Reached when the extension is empty or has no registered loader; it falls
                // through to the plain decode.
                extTest = false;
            }
            catch
            {
                extTest = false;
            }
            if (!extTest)
            {
                //load default thumbnail of all picture, includes gif, etc
                BitmapImage img = new BitmapImage();
                try
                {
                    img.BeginInit();
                    img.UriSource = new Uri(filename);
                    img.EndInit();
                    img.Freeze();
                }
                catch
                {
                    img = null;
                }
                if (img == null)
                    return null;

                AQPrintImage result = ImportImage(filename, img, null);
                result.IsThumbnail = false;
                return result;
            }
            return null;
        }

        /// <summary>
        /// Files that cannot be read are skipped silently; the preview is rebuilt once after all
        /// imports.
        /// </summary>
        public void AddImages(string[] fileNames)
        {
            foreach (string s in fileNames)
                ImportImage(s);

            _pages.Clear();
            BuildPages(_pages);
            RaisePageCountChangedEvent();
        }

        /// <summary>
        /// A supplied thumbnail is taken as-is with its metadata. Otherwise the file is imported,
        /// and the supplied metadata fills in only when the file itself gave none.
        /// </summary>
        public void AddImages(PrintingPhoto[] photos)
        {
            foreach (PrintingPhoto p in photos)
            {
                if (p.Thumbnail != null)
                {
                    ImportImage(p.Filename, p.Thumbnail, p.Meta);
                }
                else
                {
                    var aqImage = ImportImage(p.Filename);
                    if (p.Meta != null && aqImage != null && aqImage.Meta == null)
                        aqImage.Meta = p.Meta;
                }
            }

            _pages.Clear();
            BuildPages(_pages);
            RaisePageCountChangedEvent();
        }

        /// <summary>
        /// Signatures used to re-queue LoadAqImage and OnAqImageUpdated on the dispatcher.
        /// </summary>
        private delegate void LoadAqImageDelegate(AQPrintImage aqImage, bool forceUseFileTypesService);
        private delegate void OnAqImageUpdatedDelegate(AQPrintImage aqImage);

        /// <summary>
        /// called by LoadAllImages
        /// this function will try to update the thumbnail image. We do not use BuildPages so that the user's edition is kept.
        /// </summary>
        /// <param name="aqImage">Image to update</param>
        private void LoadAqImage(AQPrintImage aqImage, bool forceUseFileTypesService)
        {

            // try to load with a bitmapImage
            if (!forceUseFileTypesService)
            {
                // Decodes the whole file on the calling thread. OnLoad finishes reading inside the
                // using block, and freezing lets the UI thread use the bitmap. A 1×1 result does
                // not replace the image, but IsThumbnail is still cleared, so FileTypesService is
                // not tried afterwards.
                var tmpBmpImage = new BitmapImage();

                try
                {
                    tmpBmpImage.BeginInit();
                    tmpBmpImage.CacheOption = BitmapCacheOption.OnLoad;
                    using (FileStream fileSource = new FileStream(aqImage.FileName, FileMode.Open, FileAccess.Read, FileShare.Read, 8192))
                    {
                        tmpBmpImage.StreamSource = fileSource;
                        tmpBmpImage.EndInit();
                        tmpBmpImage.Freeze();
                    }
                }
                catch (Exception)
                {
                    tmpBmpImage = null;
                }

                if (tmpBmpImage != null)
                {
                    if (tmpBmpImage.Width != 1 || tmpBmpImage.Height != 1)
                        aqImage.Image = tmpBmpImage;
                    aqImage.IsThumbnail = false;
                }

                // If it doesn't work, try with FileTypesService
                if (!aqImage.IsThumbnail)
                    return;
            }


            // The FileTypesService load runs only on the UI thread. A background caller queues it
            // with forceUseFileTypesService set, so the BitmapImage attempt is not repeated there.
            if (Dispatcher.CheckAccess())
            {
                var fileName = aqImage.FileName;
                var fileTypesService = new FileTypesService();
                Dictionary<string, FileType> fileTypes = fileTypesService.FileTypesDictionary;
                var fileExtension = Path.GetExtension(fileName);

                // support for '.tmp'
                if (fileExtension == ".tmp")
                    fileExtension = Path.GetExtension(fileName.Remove(fileName.Length - 4));

                FileType fileType;
                if (string.IsNullOrEmpty(fileExtension) || !fileTypes.TryGetValue(fileExtension, out fileType))
                    return;

                try
                {
                    FileTypeArgs ftr = fileType.Load(fileName);

                    aqImage.Image = ftr.BitmapSource;
                    aqImage.IsThumbnail = false;
                    if (aqImage.Meta == null && ftr.BitmapMetadata != null)
                    {
                        aqImage.Meta = Metadata.FromBitmapMetadata(ftr.BitmapMetadata);
                    }
                }
                catch (Exception)
                {
                    // A failed load still clears IsThumbnail so the entry is not tried again; the
                    // thumbnail stays in place.
                    aqImage.IsThumbnail = false;
                }
            }
            else
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new LoadAqImageDelegate(this.LoadAqImage), aqImage, true );
        }

        /// <summary>
        /// Should be called while the dispatcher thread is idle.
        /// </summary>
        /// <param name="aqImage">Image to update</param>
        private void OnAqImageUpdated(AQPrintImage aqImage)
        {
            // Points every cell that shows this entry at its current bitmap. Called right after
            // LoadAqImage from the loader thread, the queued call runs after any load LoadAqImage
            // queued at the same Send priority, because the dispatcher runs equal-priority items
            // in order.
            if (Dispatcher.CheckAccess())
            {
                var bpAndCell = from page in _pages
                                from cell in page.imageContainer.Children.OfType<AQImageCell>()
                                select new { page, cell };

                var ImgCells = from a1 in bpAndCell
                               where a1.cell.AQPrintImage == aqImage
                               select a1.cell;

                foreach (AQImageCell cell in ImgCells)
                {
                    cell.CellImage.Source = aqImage.Image;
                }
            }
            else
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new OnAqImageUpdatedDelegate(OnAqImageUpdated), aqImage);
        }

        /// <summary>
        /// Runs on the loader thread and visits only entries still holding a thumbnail, replacing
        /// each bitmap and then refreshing the cells that show it.
        /// </summary>
        public void LoadAllImagesThread()
        {
            foreach (AQPrintImage aqPrintImage in _images)
            {
                if (aqPrintImage.IsThumbnail)
                {
                    LoadAqImage(aqPrintImage, false);
                    OnAqImageUpdated(aqPrintImage);
                }

            }

        }

        /// <summary>
        /// Starts the loader as a below-normal background STA thread, so it does not keep the
        /// process alive. Print joins it and ReleaseAll aborts it through the stored field.
        /// </summary>
        public void LoadAllImages()
        {
            // load all images with a background thread
            _loadingPhotoThread = new Thread(LoadAllImagesThread) { IsBackground = true, Priority = ThreadPriority.BelowNormal };
            _loadingPhotoThread.SetApartmentState(ApartmentState.STA);
            _loadingPhotoThread.Start();
        }

        /// <summary>
        /// Raises the copy count to at least 1 and starts empty image and page lists; it always
        /// returns 0.
        /// </summary>
        int InstallImages()
        {
            if (CopiesEachPicture < 1)
                CopiesEachPicture = 1;

            _images = new Collection<AQPrintImage>();
            _pages = new Collection<AQPrintPage>();
            return 0;
        }

        /// <summary>
        /// Restyles existing cells without touching their text or colour. The caption mode decides
        /// which one of the three blocks is visible, and any mode other than Header, Footer or
        /// Legend hides all three. Font, weight, style, underline and editability are then applied
        /// to all three blocks, and the alignment is redone for the cell's rotation.
        /// </summary>
        public void UpdatePagesContent(Collection<AQPrintPage> pages)
        {
            if (pages == null)
                return;
            FontWeight weight = FontWeights.Normal;
            if (Bold)
                weight = FontWeights.Bold;
            FontStyle style = FontStyles.Normal;
            if (Italic)
                style = FontStyles.Italic;

            foreach (var page in pages)
            {
                foreach (var imgCell in page.imageContainer.Children.OfType<AQImageCell>())
                {
                    switch (_captionMode)
                    {
                        case CaptionMode.Header:
                            imgCell.CellHeader.Visibility = Visibility.Visible;
                            imgCell.CellLegend.Visibility = Visibility.Hidden;
                            imgCell.CellFooter.Visibility = Visibility.Hidden;
                            break;
                        case CaptionMode.Footer:
                            imgCell.CellHeader.Visibility = Visibility.Hidden;
                            imgCell.CellLegend.Visibility = Visibility.Hidden;
                            imgCell.CellFooter.Visibility = Visibility.Visible;
                            break;
                        case CaptionMode.Legend:
                            imgCell.CellHeader.Visibility = Visibility.Hidden;
                            imgCell.CellLegend.Visibility = Visibility.Visible;
                            imgCell.CellFooter.Visibility = Visibility.Hidden;
                            break;
                        default:
                            imgCell.CellHeader.Visibility = Visibility.Hidden;
                            imgCell.CellLegend.Visibility = Visibility.Hidden;
                            imgCell.CellFooter.Visibility = Visibility.Hidden;
                            break;
                    }
                    imgCell.CellHeader.FontFamily = CaptionFontFamily;
                    imgCell.CellHeader.FontSize = CaptionHeight;
                    imgCell.CellHeader.FontWeight = weight;
                    imgCell.CellHeader.FontStyle = style;
                    imgCell.CellHeader.Underline = UnderLine ? TextDecorations.Underline : null;
                    imgCell.CellHeader.IsEnabled = !UsingMedataData;
                    imgCell.CellLegend.FontFamily = CaptionFontFamily;
                    imgCell.CellLegend.FontSize = CaptionHeight;
                    imgCell.CellLegend.FontWeight = weight;
                    imgCell.CellLegend.FontStyle = style;
                    imgCell.CellLegend.Underline = UnderLine ? TextDecorations.Underline : null;
                    imgCell.CellLegend.IsEnabled = !UsingMedataData;
                    imgCell.CellFooter.FontFamily = CaptionFontFamily;
                    imgCell.CellFooter.FontSize = CaptionHeight;
                    imgCell.CellFooter.FontWeight = weight;
                    imgCell.CellFooter.FontStyle = style;
                    imgCell.CellFooter.Underline = UnderLine ? TextDecorations.Underline : null;
                    imgCell.CellFooter.IsEnabled = !UsingMedataData;

                    SetCellLengendAlign(imgCell);
                }
            }
        }

        /// <summary>
        /// Finds the entry by bitmap reference, returning the first match. After a background
        /// reload the cell and the entry hold the same new bitmap, so the match still holds.
        /// </summary>
        AQPrintImage FindAQPrintImage(BitmapSource img)      //find source pic
        {
            return this._images.FirstOrDefault(image => image.Image == img);
        }

        /// <summary>
        /// Joins the selected metadata fields in MetaDataTypes order, adding ", " after each field
        /// that added text, then trims trailing commas and spaces. Example: Filename then Title for
        /// "C:\x\beach.jpg" titled "Sunset" gives "beach, Sunset". Entries without metadata get an
        /// empty caption, even when only the file name is selected.
        /// </summary>
        string GetMetadataText(AQPrintImage aqImage)
        {
            if (aqImage.Meta == null || MetaDataTypes.Count < 1)
                return "";
            string str = "";
            foreach (MetaDataType type in MetaDataTypes)
            {
                string old = str;
                if (type == MetaDataType.Filename)
                    str += GetShortName(aqImage.Meta.OriginalFileName ?? aqImage.FileName);
                else if (type == MetaDataType.Tags)
                {
                    if (aqImage.Meta.Keywords != null)
                        str = aqImage.Meta.Keywords.Aggregate(str, (current, keyword) => current + keyword + " ");
                }
                else if (type == MetaDataType.Title)
                    str += aqImage.Meta.Title;
                else if (type == MetaDataType.Subject)
                    str += aqImage.Meta.Subject;
                else if (type == MetaDataType.Description)
                    str += aqImage.Meta.Comment;
                else if (type == MetaDataType.DateTaken)
                    str += aqImage.Meta.DateTaken;
                else if (type == MetaDataType.CameraModelAndMaker)
                {
                    if ((aqImage.Meta.CameraModel != null) && (aqImage.Meta.CameraManufacturer != null))
                        str += aqImage.Meta.CameraModel + " (" + aqImage.Meta.CameraManufacturer + ")";
                    else if (aqImage.Meta.CameraModel != null)
                        str += aqImage.Meta.CameraModel;
                    else if (aqImage.Meta.CameraManufacturer != null)
                        str += aqImage.Meta.CameraManufacturer;
                }
                if (old != str)
                    str += ", ";
            }
            if (!String.IsNullOrEmpty(str))
                str = str.TrimEnd(new[] { ',', ' ' });
            return str;
        }

        /// <summary>
        /// Rewrites all three captions of each preview cell, choosing metadata text or the stored
        /// user text for every block regardless of which one is visible. Cells whose bitmap matches
        /// no entry are left alone.
        /// </summary>
        public void UpdateCaptionWithMetaData()
        {
            if (_pages == null)
                return;
            AQPrintImage img;
            foreach (AQPrintPage page in _pages)
            {
                foreach (AQImageCell cell in page.imageContainer.Children.OfType<AQImageCell>())
                {
                    img = FindAQPrintImage(cell.CellImage.Source as BitmapSource);
                    if (img != null)
                    {
                        cell.CellLegend.Text = _textUsingMetadata ? GetMetadataText(img) : img.Legend;
                        cell.CellLegend.IsEnabled = !UsingMedataData;
                        cell.CellHeader.Text = _textUsingMetadata ? GetMetadataText(img) : img.Header;
                        cell.CellHeader.IsEnabled = !UsingMedataData;
                        cell.CellFooter.Text = _textUsingMetadata ? GetMetadataText(img) : img.Footer;
                        cell.CellFooter.IsEnabled = !UsingMedataData;
                    }
                }
            }
        }

        /// <summary>
        /// A true argument switches to custom layout and false back to fixed layout. The call is
        /// ignored during a build, so handlers of events raised by BuildFormat cannot flip the mode
        /// halfway through.
        /// </summary>
        public void OnPhotoFormatChanged(bool changed = true)
        {
            if (!_buildingFormat)
                _isFixedLayout = !changed;
        }

        public void Print(MainWindow mainWindow)
        {
            if (CurrentPrinter == null)
                return;
            // Printing waits for the background loader, with a wait cursor, so pages are built
            // from full bitmaps rather than thumbnails.
            if (_loadingPhotoThread != null && _loadingPhotoThread.ThreadState != ThreadState.Stopped)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                _loadingPhotoThread.Join();
            }
            CurrentPrinter.CurrentTicket.PageOrientation = _pageOrient;
            CurrentPrinter.ClearPage();
            // A separate page set is built for printing, so the preview pages stay untouched and
            // the printed pages can be placed into their own containers.
            Collection<AQPrintPage> pages = new Collection<AQPrintPage>();

            BuildPages(pages);
            // Example: 5 pages, begin 3, count 4. The position stays 3, the count becomes min(4,
            // 5) = 4, and 3 + 4 exceeds 5 by 2, so the count becomes 2 and pages 3 and 4
            // (zero-based) print. With no pages the count ends at 0 and nothing prints.
            int position = Math.Max(0, _printRangeBegin);
            if (position >= pages.Count)
                position = pages.Count - 1;

            int count = Math.Min(_printRangeCnt, pages.Count);
            if (position + count > pages.Count)
                count -= (position + count) - pages.Count;
            if (count < 1)
                return;
            int iter = position;
            int step = 1;
            // When reversed, iteration starts at the last page of the range and walks backwards.
            if (_reversePages)
            {
                iter = position + count - 1;
                step = -1;
            }

            for (int i = 0; i < count; i++)
            {
                try
                {
                    AQPrintPage page = pages[iter];
                    if (page != null)
                    {
                        // Preview-only decoration is removed. Each page is then centred in a Grid
                        // sized to the sheet in the current orientation, and that Grid is queued
                        // on the printer.
                        page.rtFrame.Visibility = Visibility.Hidden;
                        page.BorderThickness = new Thickness(0);
                        page.Effect = null;
                        page.UpdateLayout();
                        page.VerticalAlignment = VerticalAlignment.Center;
                        page.HorizontalAlignment = HorizontalAlignment.Center;
                        Grid container = new Grid()
                        {
                            Width = this._pageOrient == PageOrientation.Portrait ? _currentPrinter.PageSize.Width.Value : _currentPrinter.PageSize.Height.Value,
                            Height = this._pageOrient == PageOrientation.Portrait ? _currentPrinter.PageSize.Height.Value : _currentPrinter.PageSize.Width.Value
                        };
                        container.Children.Add(page);
                        CurrentPrinter.AddPage(container);
                    }
                    iter += step;
                }
                catch
                {
                    // Any failure stops queuing further pages, but the pages already queued are
                    // still printed.
                    break;
                }
            }

            CurrentPrinter.Print(mainWindow);
        }

        public void Cancel()
        {
            // Passes the cancel request to the current printer module, if one is set.
            if (CurrentPrinter != null)
                CurrentPrinter.Cancel();
        }

        public AQPrintImage GetFirstPrintImage()
        {
            // First imported entry, or null when nothing has been imported.
            if (_images.Count > 0)
                return _images.ElementAt(0);
            return null;
        }

        /// <summary>
        /// WPF device-independent pixels per inch; every pixel value in this class uses this scale.
        /// </summary>
        private const double MonitorDpi = 96.0;

        /// <summary>
        /// Layout index for which the ImageLayout setter skips the fixed-size rebuild.
        /// </summary>
        private const int CustomImageLayout = 6;

        /// <summary>
        /// Pixel values cached by BuildFormat and CalculateMaxThumbnailSize; BuildCell and the page
        /// builders read them, so they must be recomputed before new cells are made.
        /// </summary>
        double _borderHeightPixel;

        double _borderWidthPixel;

        /// <summary>
        /// True while BuildPages or AdjustImages is laying out; setters, OnPhotoFormatChanged and
        /// nested builds return early while it is set.
        /// </summary>
        bool _buildingFormat;

        /// <summary>
        /// Reentry guard for linked border edits; see BorderWidth.
        /// </summary>
        bool _buildingLinkBorder;

        /// <summary>
        /// Reentry guard for linked thumbnail edits; see ThumbnailWidth.
        /// </summary>
        bool _buildingLinkThumbnail;

        /// <summary>
        /// Grid columns from the last BuildFormat; _row holds the rows. Together they set the cells
        /// per page.
        /// </summary>
        int _column;

        AQPrinterModule _currentPrinter;

        bool _fitPicture;

        int _imageLayout;

        Collection<AQPrintImage> _images;
        /// <summary>
        /// Starts in fixed layout; UpdatePagesUsingFixedLayout sets it and OnPhotoFormatChanged can
        /// clear it.
        /// </summary>
        bool _isFixedLayout = true;
        bool _linkThumbnailSize;
        double _marginBPixel;

        double _marginLPixel;

        double _marginRPixel;

        double _marginTPixel;

        /// <summary>
        /// Kept only so the PageMediaSize setter can detect an unchanged size.
        /// </summary>
        PageMediaSize _pageSize;

        /// <summary>
        /// Preview pages shown to the user; Print builds its own collection.
        /// </summary>
        Collection<AQPrintPage> _pages;

        PrintRange _printRange;

        int _printRangeBegin;

        /// <summary>
        /// Defaults to one page, so Print sends only one page unless a count is set.
        /// </summary>
        int _printRangeCnt = 1;

        PrintRangeSubset _printRangeSubset;

        Collection<AQPrinterModule> _printers;

        bool _reversePages;

        int _row;

        HorizontalAlignment _textAlignment;

        bool _textBold;

        FontFamily _textFont;

        bool _textItalic;

        bool _textUnderLine;

        bool _textUsingMetadata;

        double _thumbnailHeightPixel;

        double _thumbnailSpaceHeightPixel;

        double _thumbnailSpaceWidthPixel;

        double _thumbnailWidthPixel;

        UnitMode _unit;

        Thread _loadingPhotoThread;

        /// <summary>
        /// Selected fields for metadata captions; their order is the caption order, and the default
        /// is the file name. Changing the list does not refresh captions by itself;
        /// UpdateCaptionWithMetaData does.
        /// </summary>
        public Collection<MetaDataType> MetaDataTypes = new Collection<MetaDataType> { MetaDataType.Filename };

        #region Properties
        /// <summary>
        /// The defaults below are in whatever unit is current; BuildFormat clamps them on the first
        /// build.
        /// </summary>
        private bool _linkBorder = true;

        private Color _borderFrameColor = Colors.Black;

        private double _borderHeight = 0.03;

        private double _borderWidth = 0.03;

        /// <summary>
        /// Caption colour and caption mode start as lime and None, so captions are hidden until a
        /// mode is chosen.
        /// </summary>
        private Color _captionColor = Colors.Lime;

        private CaptionMode _captionMode = CaptionMode.None;

        private int _copiesEachPicture = 1;

        private double _marginBottom = 0.5;

        private double _marginLeft = 0.5;

        private double _marginRight = 0.5;

        private double _marginTop = 0.5;

        /// <summary>
        /// Matches the landscape ticket InstallPrinters gives every printer.
        /// </summary>
        private PageOrientation _pageOrient = PageOrientation.Landscape;

        /// <summary>
        /// Caption size, used as FontSize and as the legend offset.
        /// </summary>
        private int _textSize = 24;

        /// <summary>
        /// -1 means no size chosen yet; BuildFormat turns a non-positive size into the full
        /// printable area.
        /// </summary>
        private double _thumbnailHeight = -1;

        /// <summary>
        /// Half of the gap between neighbouring cells, as BuildCell applies it to every side of a
        /// cell.
        /// </summary>
        private double _thumbnailSpaceHeight = 0.2;

        private double _thumbnailSpaceWidth = 0.2;

        private double _thumbnailWidth = -1;
        #endregion


    }
}
