/*
 * Shows and edits the print settings held by an AQPrinterFactory and its printer modules in a WPF
 * panel. Install must run first: it stores the factory and main window, subscribes to factory and
 * per-printer change events, fills the printer list, and copies range, copies and orientation into
 * the controls. Selection handlers write the user's choices back to the factory or the current
 * printer, mostly only when the value differs, while the subscribed events push outside changes
 * back into the controls. The layout list is rebuilt by FillLayout whenever unit, orientation or
 * page size changes, because its labels and thumbnail shape depend on them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Printing;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Print.Properties;
using System.Text.RegularExpressions;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// Interaction logic for GridPrinter.xaml
    /// </summary>
    public partial class GridPrinter : UserControl
    {
        /// <summary>
        /// Builds the layout combo entries and their thumbnails; created in the constructor and set
        /// to null by Release, so FillLayout needs it to still be present.
        /// </summary>
        private LayoutComboxItemFactory     _layoutFactory  = null;
        /// <summary>
        /// Stays null until Install runs; the copies, collate and orientation handlers check for
        /// null because they can fire before Install.
        /// </summary>
        private AQPrinterFactory            _factory        = null;
        /// <summary>
        /// Owner for the printer properties dialog and target for page rebuilds and tab switching;
        /// the handlers that use it skip that step while it is null.
        /// </summary>
        private MainWindow                  _mainWindow     = null;

        public GridPrinter()
        {
            InitializeComponent();
            _layoutFactory = new LayoutComboxItemFactory();

            // edt 验证
            edtRangeBegin.PreviewTextInput += new TextCompositionEventHandler(edtRangeBegin_PreviewTextInput);
            edtRangeEnd.PreviewTextInput += new TextCompositionEventHandler(edtRangeEnd_PreviewTextInput);
        }

        void edtRangeBegin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // IsMatch succeeds if a digit appears anywhere in the composed text; setting Handled
            // to true drops the input, so typing "7" is accepted and "x" is discarded.
            Regex re = new Regex("[0-9]");
            e.Handled = !re.IsMatch(e.Text);
        }

        void edtRangeEnd_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[0-9]");
            e.Handled = !re.IsMatch(e.Text);
        }

        /// <summary>
        /// Releases the layout factory and clears the reference; a second call finds null and does
        /// nothing.
        /// </summary>
        public void Release()
        {
            if (_layoutFactory != null)
            {
                _layoutFactory.Release();
            }

            _layoutFactory = null;
        }

        /// <summary>
        /// Wires this panel to the factory and loads every control from its current state.
        /// </summary>
        public void Install(AQPrinterFactory factory, MainWindow window)
        {
            _mainWindow = window;

            // 安装
            _factory = factory;
            // These subscriptions keep the panel in step when the factory changes on its own, for
            // example from the main window.
            _factory.CurrentPrinterChanged += OnPrinterChanged;
            _factory.PageCountChanged += OnPageCountChanged;
            _factory.ImageLayoutChanged += OnImageLayoutChanged;
            _factory.UnitChanged += OnUnitChanged;

            // 添加打印机
            int printerConut = _factory.GetPrinterCount();
            // Every printer, not only the current one, is subscribed, which is why the printer
            // event handlers filter by sender; each item keeps its module in DataContext for
            // lookups by SelectPrinter and the selection handler.
            for (int i = 0; i < printerConut; i++)
            {
                AQPrinterModule printer = _factory.GetPrinter(i);

                printer.PageSizeChanged     += OnPrinterPageSizeChanged;
                printer.PageQualityChanged  += OnPrinterPageQualityChanged;
                printer.PrinterSettingsChanged += OnPrinterSettingsChanged;

                ComboBoxItem item = new ComboBoxItem() { DataContext = printer, Content = printer.Name };
                cmbPrinter.Items.Add(item);
            }
            // Runs after all items are added so the current printer can be found in the list.
            SelectPrinter();

            // 打印范围
            switch (_factory.PrintRange)
            {
                case PrintRange.All:
                    btnRangeAll.IsChecked = true;
                    break;
                case PrintRange.CurrentView:
                    btnRangeView.IsChecked = true;
                    break;
                case PrintRange.CurrentPage:
                    btnRangePage.IsChecked = true;
                    break;
                case PrintRange.Pages:
                    btnRangeRanges.IsChecked = true;
                    break;
            }
            btnRangeReverse.IsChecked = _factory.ReversePages;
            // The subset list is selected by the enum's numeric value, so its item order must
            // match the enum order.
            cmbSubset.SelectedIndex = (int)_factory.PrintRangeSubset;

            //每张 打印份数
            edtEachPictureCopies.Value = _factory.CopiesEachPicture;
            //页面方向
            cmbOrientation.SelectedIndex = (_factory.PageOrient == PageOrientation.Landscape) ? 0: 1;

            FillLayout(_factory.Unit);
            
        }

        /// <summary>
        /// Rebuilds the seven layout entries for the given unit and restores the factory's selected
        /// layout.
        /// </summary>
        private void FillLayout(UnitMode unit)
        {
            cmbPrintLayout.Items.Clear();

            // Only the ratio of the page sides is used, so the units of PageSize do not matter:
            // for an 8.5 by 11 page, 64 * 8.5 / 11 = 49.45, truncated to 49.
            double maxHeight    = Math.Max(_factory.CurrentPrinter.PageSize.Height.Value, _factory.CurrentPrinter.PageSize.Width.Value);
            double minHeight    = Math.Min(_factory.CurrentPrinter.PageSize.Height.Value, _factory.CurrentPrinter.PageSize.Width.Value);

            // Landscape gives a 64 wide by 49 high thumbnail for that page; portrait swaps it to
            // 49 by 64.
            if (_factory.PageOrient == PageOrientation.Landscape)
            {
                _layoutFactory.ThumbnailHeight = (int)(64 * minHeight / maxHeight);
                _layoutFactory.ThumbnailWidth = 64;
            }
            else
            {
                _layoutFactory.ThumbnailHeight = 64;
                _layoutFactory.ThumbnailWidth = (int)(64 * minHeight / maxHeight);
            }

            // Both branches ask the factory for layouts 0 to 5 in the same order, so the unit
            // changes only the labels; the Custom entry always lands at index 6.
            if (unit == UnitMode.Inch)
            {
                // 英寸
                bool Landscape = (_factory.PageOrient == PageOrientation.Landscape) ? true : false;
                int index = 0;
                // The Width and Height of the returned Size are truncated to int and passed to the
                // item factory as the two grid dimensions for that layout.
                Size size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                LayoutComboBoxItem item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, Properties.Resources.FullPage);
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "2.1” x 2.8”");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "3.5” x 5”");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "4” x 6”");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "5” x 7”");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "8” x 10”");
                cmbPrintLayout.Items.Add(item);
                item = _layoutFactory.CreateCustom(Properties.Resources.Custom);
                cmbPrintLayout.Items.Add(item);
            }
            else
            {
                // 厘米

                bool Landscape = (_factory.PageOrient == PageOrientation.Landscape) ? true : false;
                int index = 0;
                Size size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                LayoutComboBoxItem item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, Properties.Resources.FullPage);
                cmbPrintLayout.Items.Add(item);

                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "5 x 8 cm");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "9 x 13 cm");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "10 x 15 cm");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index++, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "13 x 18 cm");
                cmbPrintLayout.Items.Add(item);
                size = _factory.ThumbnailsRowColumnPerPage(index, Landscape);
                item = _layoutFactory.CreateComboxItem((int)size.Width, (int)size.Height, "20 x 25 cm");
                cmbPrintLayout.Items.Add(item);
                item = _layoutFactory.CreateCustom(Properties.Resources.Custom);
                cmbPrintLayout.Items.Add(item);
            }

            // Clearing the items drops the selection, so it is restored from the factory;
            // Cmb_PrintLayout_SelectionChanged then sees an equal index and returns without
            // writing it back.
            cmbPrintLayout.SelectedIndex = _factory.ImageLayout;
        }

        /// <summary>
        /// 版型 变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnImageLayoutChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Mirrors a layout change made elsewhere; the selection handler returns early because
            // the index already matches the factory.
            cmbPrintLayout.SelectedIndex = e.NewValue;
        }

        /// <summary>
        /// 单位改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUnitChanged(object sender, RoutedPropertyChangedEventArgs<UnitMode> e)
        {
            // A unit switch only needs new labels, so the list is rebuilt with the incoming unit.
            FillLayout(e.NewValue);
        }

        /// <summary>
        /// 打印范围中 结束页 变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPageCountChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // The end of the page range is reset to the factory's full page count, read from the
            // factory rather than from the event arguments.
            edtRangeEnd.Text = _factory.GetPageCount().ToString();
        }

        /// <summary>
        /// 打印机 分辨率 变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPrinterPageQualityChanged(object sender, RoutedPropertyChangedEventArgs<PageResolution> e)
        {
            // Every printer raises this event, so events from modules other than the current
            // printer are ignored.
            AQPrinterModule printer = sender as AQPrinterModule;
            if (printer == null)
                return;

            if (printer != _factory.CurrentPrinter)
                return;

            bool findIt = false;
            // Entries are matched by X and Y; the event's X and Y are nullable, and a null never
            // compares equal to an entry.
            foreach (ComboBoxItem item in cmbQuality.Items)
            {
                System.Drawing.Printing.PrinterResolution resolution = item.DataContext as System.Drawing.Printing.PrinterResolution;
                if (resolution != null &&
                    resolution.X == e.NewValue.X && resolution.Y == e.NewValue.Y)
                {
                    cmbQuality.SelectedItem = item;
                    findIt = true;
                    break;
                }
            }
            
            // An unknown resolution gets a new entry with null sides stored as 0, so X = null and
            // Y = 600 yields an entry labelled "0 dpi".
            if (!findIt)
            {
                ComboBoxItem item = new ComboBoxItem();
                System.Drawing.Printing.PrinterResolution resolution = new System.Drawing.Printing.PrinterResolution();
                resolution.X = e.NewValue.X.HasValue  ? e.NewValue.X.Value : 0;
                resolution.Y = e.NewValue.Y.HasValue  ? e.NewValue.Y.Value : 0;
                item.DataContext = resolution;
                // The label uses X only: a 600 by 1200 resolution is shown as "600 dpi".
                item.Content = GetDpiDesc(e.NewValue.X.HasValue ? e.NewValue.X.Value : 0, e.NewValue.Y.HasValue ? e.NewValue.Y.Value : 0);
                cmbQuality.Items.Add(item);
                cmbQuality.SelectedItem = item;
            }
        }

        /// <summary>
        /// 页面大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPrinterPageSizeChanged(object sender, RoutedPropertyChangedEventArgs<PageMediaSize> e)
        {
            AQPrinterModule printer = sender as AQPrinterModule;
            if (printer == null)
                return;

            if (printer != _factory.CurrentPrinter)
                return;

            // A size is selected only when width, height and media name all match; if none
            // matches, the previous selection stays.
            foreach (ComboBoxItem item in cmbPageSize.Items)
            {
                PageMediaSize sizeInfo = item.DataContext as PageMediaSize;
                if (sizeInfo == null)
                    continue;

                if (sizeInfo.Height == e.NewValue.Height &&
                    sizeInfo.Width == e.NewValue.Width &&
                    sizeInfo.PageMediaSizeName == e.NewValue.PageMediaSizeName)
                {
                    cmbPageSize.SelectedItem = item;
                    break;
                }
            }

            // The thumbnail shape in the layout list depends on the page proportions, so the list
            // is rebuilt after a size change.
            FillLayout(_factory.Unit);
        }

        /// <summary>
        /// 打印机属性
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPrinterSettingsChanged(object sender, RoutedPropertyChangedEventArgs<PrintTicket> e)
        {
            AQPrinterModule printer = sender as AQPrinterModule;
            if (printer == null)
                return;

            if (printer != _factory.CurrentPrinter)
                return;

            // Each ticket field is optional; a null field leaves its control unchanged.
            if (e.NewValue.CopyCount != null)
            {
                edtEachPictureCopies.Value = e.NewValue.CopyCount.Value;
            }

            if (e.NewValue.Collation != null)
            {
                this.chkCollate.IsChecked = e.NewValue.Collation.Value == System.Printing.Collation.Collated;
            }

            if (e.NewValue.PageOrientation != null)
            {
                // An orientation change also changes the thumbnail shape, so the layout list is
                // rebuilt.
                cmbOrientation.SelectedIndex = (e.NewValue.PageOrientation.Value == PageOrientation.Landscape) ? 0 : 1;
                FillLayout(_factory.Unit);
            }
        }

        /// <summary>
        /// 当前打印机变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPrinterChanged(object sender, RoutedPropertyChangedEventArgs<AQPrinterModule> e)
        {
            // Follows a printer change made elsewhere by reselecting it and reloading its size and
            // resolution lists.
            SelectPrinter();
        }

        /// <summary>
        /// 选择打印机
        /// </summary>
        private void SelectPrinter()
        {
            // Items are matched against the factory's current printer with ==; if none matches,
            // the existing selection is kept and the lists below are built from it.
            foreach (ComboBoxItem item in cmbPrinter.Items)
            {
                AQPrinterModule printer = item.DataContext as AQPrinterModule;
                if (printer == _factory.CurrentPrinter)
                {
                    cmbPrinter.SelectedItem = item;
                    break;
                }
            }

            // Both lists read the selected combo item, so they must run after the selection above.
            InitPrinterPropertiesPageSize();
            InitPrinterPropertiesPageResolution();
        }

        /// <summary>
        /// 用打印机 属性初始化 面面大小 控件
        /// </summary>
        private void InitPrinterPropertiesPageSize()
        {
            // Returns without touching the size list when no printer is selected or the item holds
            // no module.
            if (cmbPrinter.SelectedIndex < 0)
                return;

            if (cmbPrinter.Items.Count <= 0)
                return;

            ComboBoxItem item = cmbPrinter.Items[cmbPrinter.SelectedIndex] as ComboBoxItem;
            if (item == null)
                return;

            cmbPageSize.Items.Clear();

            AQPrinterModule printer = item.DataContext as AQPrinterModule;
            if (printer == null)
                return;

            int count = printer.PageSizeCount;
            for (int i = 0; i < count; i++)
            {
                ComboBoxItem psiItem = new ComboBoxItem();

                PageMediaSize psi = printer.GetPageSizeInfo(i);

                psiItem.DataContext = psi;

                string nameString;
                // Sizes without a media name are left out of the list entirely.
                if (psi.PageMediaSizeName != null)
                {
                    // A known media name is shown with its entry from PaperNames; other names fall
                    // back to the enum value's own text.
                    if (AQPrinterModule.PaperNames.TryGetValue(psi.PageMediaSizeName.ToString(), out nameString))
                    {
                        psiItem.Content = nameString;
                    }
                    else
                    {
                        psiItem.Content = psi.PageMediaSizeName;
                    }
                    cmbPageSize.Items.Add(psiItem);

                    // Only width and height are compared here, so when several listed sizes match
                    // the printer's size, the last one added stays selected.
                    if (printer.PageSize.Width == psi.Width
                        && printer.PageSize.Height == psi.Height)
                    {
                        cmbPageSize.SelectedItem = psiItem;
                    }
                }
            }
        }

        /// <summary>
        /// 得到 dpi 描述
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static string GetDpiDesc(int x, int y)
        {
            // Only x is used in the text; y is accepted but ignored.
            return (x).ToString() + " dpi";
        }

        /// <summary>
        /// 用打印机属性初始化 分辨率列表
        /// </summary>
        private void InitPrinterPropertiesPageResolution()
        {
            // Same guards as the page size list: no selected printer module means no rebuild.
            if (cmbPrinter.SelectedIndex < 0)
                return;

            if (cmbPrinter.Items.Count <= 0)
                return;

            ComboBoxItem item = cmbPrinter.Items[cmbPrinter.SelectedIndex] as ComboBoxItem;
            if (item == null)
                return;

            cmbQuality.Items.Clear();


            AQPrinterModule printer = item.DataContext as AQPrinterModule;
            if (printer == null)
                return;

            int count = printer.PageResolutionCount;
            for (int i = 0; i < count; i++)
            {
                System.Drawing.Printing.PrinterResolution rst = printer.GetPageResolutionInfo(i);
                // Entries whose X or Y is zero or negative are skipped, so only resolutions with
                // real dpi values are listed in this pass.
                if (rst.X > 0 && rst.Y > 0)
                {
                    ComboBoxItem rstItem = new ComboBoxItem() { DataContext = rst, Content = GetDpiDesc(rst.X, rst.Y) };
                    cmbQuality.Items.Add(rstItem);
                }
            }

            // 如果为空 按 分辨率的类型填入
            if( cmbQuality.Items.Count <= 0 )
            {
                for ( int i = 0; i < count; i++ )
                {
                    System.Drawing.Printing.PrinterResolution rst   = printer.GetPageResolutionInfo(i);
                    ComboBoxItem      rstItem = new ComboBoxItem() { DataContext = rst, Content = rst.Kind};
                    cmbQuality.Items.Add(rstItem);
                }
            }

            // Selects the entry whose resolution equals the printer's PageResolution under ==; if
            // several match, the last one wins.
            foreach ( ComboBoxItem i in cmbQuality.Items)
            {
                System.Drawing.Printing.PrinterResolution rst = i.DataContext as System.Drawing.Printing.PrinterResolution;
                if( printer.PageResolution == rst )
                {
                    cmbQuality.SelectedItem = i;
                }
            }

            // Without a match the first entry is selected so the box never shows an empty choice
            // while it has items.
            if (cmbQuality.SelectedIndex < 0)
            {
                cmbQuality.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Pushes the user's printer choice to the factory, then refreshes the status text.
        /// </summary>
        private void CmbPrinterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cmbPrinter.SelectedItem as ComboBoxItem;
            if (item == null)
                return;

            AQPrinterModule printer = item.DataContext as AQPrinterModule;
            if (printer == null)
                return;

            // The comparison stops a reselection of the current printer from assigning it again.
            if (_factory.CurrentPrinter != printer)
            {
                _factory.CurrentPrinter = printer;
            }

            // A None status is shown as the Ready text; any other status is shown as its enum
            // name, which lists each set flag when several are set.
            PrinterStatus.Text = _factory.CurrentPrinter.Printer.QueueStatus != PrintQueueStatus.None ? (_factory.CurrentPrinter.Printer.QueueStatus).ToString(): Properties.Resources.Ready;
        }

        private void CmbPageSizeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cmbPageSize.SelectedItem as ComboBoxItem;
            if (item == null)
                return;

            // Items without a PageMediaSize give null here, which SelectPageSize ignores.
            PageMediaSize PageMediaSize = item.DataContext as PageMediaSize;

            SelectPageSize(PageMediaSize);
        }

        private void CmbQualitySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem item = cmbQuality.SelectedItem as ComboBoxItem;
            if (item == null)
                return;

            // The cast gives null for items without a PrinterResolution, which SelectResolution
            // ignores.
            System.Drawing.Printing.PrinterResolution rst = item.DataContext as System.Drawing.Printing.PrinterResolution;

            SelectResolution(rst);
        }

        /// <summary>
        /// 选择打印页面大小
        /// </summary>
        private void SelectPageSize(PageMediaSize pageSize)
        {
            if (pageSize == null)
            {
                return;
            }

            // Assigns only when the value differs, so echoing the printer's own size back into the
            // list does not set it again.
            if (_factory.CurrentPrinter.PageSize != pageSize)
            {
                _factory.CurrentPrinter.PageSize = pageSize;
            }
        }

        private void SelectResolution(System.Drawing.Printing.PrinterResolution resolution)
        {
            if (resolution == null)
            {
                return;
            }

            // Same rule as page size: an equal resolution is not assigned again.
            if (_factory.CurrentPrinter.PageResolution != resolution)
            {
                _factory.CurrentPrinter.PageResolution = resolution;
            }
        }

        private void PrinterPropertiesClick(object sender, RoutedEventArgs e)
        {
            // The dialog needs both a current printer and an owner window; otherwise the click
            // does nothing.
            AQPrinterModule printer = _factory.CurrentPrinter;
            if (printer != null && _mainWindow != null)
            {
                printer.ShowProperties(_mainWindow);
            }
        }

        /// <summary>
        /// 图片的份数改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void edtEachPictureCopies_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The control's double value is truncated, so 2.9 becomes 2 copies; pages are rebuilt
            // only when the count actually changes.
            int copies = (int)e.NewValue;
            if( _factory != null && copies != _factory.CopiesEachPicture )
            {
                _factory.CopiesEachPicture = copies;
                if(_mainWindow != null )
                {
                    _mainWindow.BuildPages();
                }
            }
        }

        /// <summary>
        /// 逐份打印改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkCollate_CheckChanged(object sender, RoutedEventArgs e)
        {
            // The cast expects the checkbox to hold true or false rather than null.
            bool   newCollate    = (bool)this.chkCollate.IsChecked;

            if (_factory != null && newCollate != _factory.Collate )
            {
                _factory.Collate = newCollate;
                if (_mainWindow != null)
                {
                    _mainWindow.BuildPages();
                }
            }
        }

        /// <summary>
        /// 页面方向改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cmb_Orientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This can fire during InitializeComponent, before Install has set the factory.
            if (_factory == null)
                return;

            int selectIndex = cmbOrientation.SelectedIndex;
            if (selectIndex < 0)
                return;

            // Index 0 stores Landscape and any other index stores Portrait, then the layout list
            // is rebuilt for the new page shape.
            _factory.PageOrient = (selectIndex == 0) ? PageOrientation.Landscape : PageOrientation.Portrait;
            FillLayout(_factory.Unit);
        }

        /// <summary>
        /// 图片排列方式改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cmb_PrintLayout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returning on an equal index stops the write-back when FillLayout or
            // OnImageLayoutChanged set the selection themselves.
            int imageLayout = _factory.ImageLayout;
            if( imageLayout == cmbPrintLayout.SelectedIndex)
                return;

            // Clearing the list gives an index of -1, which must not be stored as a layout.
            if (cmbPrintLayout.SelectedIndex < 0)
                return;

            _factory.ImageLayout = cmbPrintLayout.SelectedIndex;
            if (_mainWindow == null)
                return;

            if (_mainWindow.tabNavigation == null)
                return;

            // Index 6 is the Custom entry in both unit lists, and choosing it switches the main
            // window's navigation to its second tab.
            if (6 == _factory.ImageLayout)
            {
                _mainWindow.tabNavigation.SelectedIndex = 1;
            }
        }
       
    }
}
