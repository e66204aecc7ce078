/*
 * A window that drives an AQPrinterFactory. The printer, format and caption panels are installed
 * on the factory, and the preview shows one factory page at a time. Printing copies the range
 * choices from the printer panel into the factory before calling Print. _currentPage is the only
 * page state and is clamped on every display; closing clears the preview, then releases the
 * printer panel and then the factory.
 */
using System;
using System.Windows;

namespace Telranix.MediaExpert.Print
{
    /// <summary>
    /// The print window: the printer, layout and caption panels beside a preview of one page at a
    /// time. Print sends the chosen range through the factory; closing releases the factory.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly AQPrinterFactory _factory;
        /// <summary>
        /// Zero-based index of the page in the preview.
        /// </summary>
        private int _currentPage;

        public MainWindow(AQPrinterFactory factory)
        {
            _factory = factory;
            InitializeComponent();
            gridPrinter.Install(_factory, this);
            gridFormat.Install(_factory);
            gridCaption.Install(_factory);
            // When the page count changes, the same index is shown again so that ShowPage clamps
            // it into the new range.
            _factory.PageCountChanged += (s, e) => ShowPage(_currentPage);
            ShowPage(0);
            // Thumbnails are shown first; the full images load in the background.
            _factory.LoadAllImages();
        }

        /// <summary>Rebuilds every page from the factory's current settings.</summary>
        public void BuildPages()
        {
            _factory.UpdatePages();
        }

        private void ShowPage(int index)
        {
            int count = _factory.GetPageCount();
            // Clamps the index into 0..count-1. For example, with count 3 an index of 5 becomes 2
            // and the label reads "3 / 3". With count 0 the upper bound is -1, Max gives 0,
            // GetPage(0) is still called, and the label reads "0 / 0".
            _currentPage = Math.Max(0, Math.Min(index, count - 1));
            pagePresenter.Content = _factory.GetPage(_currentPage);
            textPage.Text = string.Format("{0} / {1}", count == 0 ? 0 : _currentPage + 1, count);
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(_currentPage - 1);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(_currentPage + 1);
        }

        private void ButtonPrint_Click(object sender, RoutedEventArgs e)
        {
            int count = _factory.GetPageCount();
            int begin = 0;
            int pages = count;
            _factory.ReversePages = gridPrinter.btnRangeReverse.IsChecked == true;
            // The subset list's index maps onto PrintRangeSubset in order; with no selection the
            // index is -1, which becomes 0, AllPagesInRange.
            _factory.PrintRangeSubset = (PrintRangeSubset)Math.Max(0, gridPrinter.cmbSubset.SelectedIndex);
            if (gridPrinter.btnRangePage.IsChecked == true)
            {
                _factory.PrintRange = PrintRange.CurrentPage;
                begin = _currentPage;
                pages = 1;
            }
            else if (gridPrinter.btnRangeRanges.IsChecked == true)
            {
                _factory.PrintRange = PrintRange.Pages;
                int first, last;
                // The boxes hold one-based page numbers, so 2 to 4 gives begin 1 and pages 3; if
                // either box fails to parse, the defaults of 0 and the full count stay.
                if (int.TryParse(gridPrinter.edtRangeBegin.Text, out first) && int.TryParse(gridPrinter.edtRangeEnd.Text, out last))
                {
                    begin = first - 1;
                    pages = last - first + 1;
                }
            }
            else
            {
                // For All and CurrentView, begin stays 0 and the count stays the full page count.
                _factory.PrintRange = gridPrinter.btnRangeView.IsChecked == true ? PrintRange.CurrentView : PrintRange.All;
            }
            _factory.PrintRangeBegin = begin;
            _factory.PrintRangeCount = pages;
            _factory.Print(this);
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            _factory.Cancel();
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The preview is emptied first, so the presenter no longer holds a factory page when
            // ReleaseAll runs.
            base.OnClosed(e);
            pagePresenter.Content = null;
            gridPrinter.Release();
            _factory.ReleaseAll();
        }
    }
}
