/*
 * Edits one printer's margin calibration through two radio buttons and the LeftEdge, TopEdge and
 * BottomEdge sliders. The dialog fills these controls from the current print queue's
 * PrintQueueCalibration. Their handlers write each change straight back into that object.
 * Print_Click and PrintTest_Click print a ruler sheet, the second through the calibration's
 * transform, so the user can measure where the marks land. Wizard_Cancel undoes the live edits
 * from snapshots taken when each printer's calibration is first fetched.
 */
using Telranix.Documents;
using Telranix.AldeTro.DesignSurface.ViewModels;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Telranix.AldeTro.DesignSurface.Controls
{
	/// <summary>
	/// Interaction logic for CalibrationDialog.xaml
	/// </summary>
	public partial class CalibrationDialog : Window
	{
        private PrintSettings _printSettings;
		/// <summary>
		/// Set while the dialog fills its controls from a calibration, so the Checked and
		/// ValueChanged events those assignments raise do not write partial values back.
		/// </summary>
		private bool _isUpdating;
        /// <summary>
        /// Snapshot of each printer's calibration, keyed by full name, taken the first time it is
        /// fetched; Wizard_Cancel restores from it.
        /// </summary>
        private Dictionary<string, PrintQueueCalibration> _oldCalibrations = new Dictionary<string, PrintQueueCalibration>();

        public PrintSettings Settings
        {
            get { return _printSettings; }
        }

		/// <summary>
		/// Fetches the current queue's calibration through the static PrintSettings.GetCalibration.
		/// The first time a name is seen, a clone is stored under it; later calls keep that first
		/// snapshot, so Cancel returns to the state from before the dialog.
		/// </summary>
		private PrintQueueCalibration GetCalibration(string printerFullName)
        {
            PrintQueueCalibration calibration = PrintSettings.GetCalibration(_printSettings.CurrentPrintQueue.FullName);

            if (!_oldCalibrations.ContainsKey(printerFullName))
            {
                _oldCalibrations.Add(printerFullName, calibration.Clone());
            }
            
			return (calibration);
		}

		private void UpdateFromCurrentPrinter()
		{
			PrintQueueCalibration calibration;
			bool isLetter;
			Size size;

			_isUpdating = true;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			size = calibration.GetPaperSize();
			isLetter = calibration.IsLetter;

			Letter.IsChecked = isLetter;
			International.IsChecked = !isLetter;

			// Ranges are set before Value so the new value is not coerced into the previous
			// printer's range. Units are 96 per inch: metric allows 0 to 2 cm (about 75.6) for
			// left and top and ±1 cm (about 37.8) for bottom; otherwise the limits are 0 to 96
			// (one inch) and ±48 (half an inch).
			LeftEdge.Minimum = TopEdge.Minimum = 0;
			if (System.Globalization.RegionInfo.CurrentRegion.IsMetric)
			{
				LeftEdge.Maximum = TopEdge.Maximum = 2.0 * 96.0 / 2.54;
				BottomEdge.Minimum = size.Height - calibration.RenderedMargin.Height() - 1.0 * 96.0 / 2.54;
				BottomEdge.Maximum = size.Height - calibration.RenderedMargin.Height() + 1.0 * 96.0 / 2.54;
			}
			else
			{
				LeftEdge.Maximum = TopEdge.Maximum = 96 * 0.5 * 2;
				BottomEdge.Minimum = size.Height - calibration.RenderedMargin.Height() - 96.0 * 0.5;
				BottomEdge.Maximum = size.Height - calibration.RenderedMargin.Height() + 96.0 * 0.5;
			}

			LeftEdge.Value = calibration.MeasuredMargin.Left;
			TopEdge.Value = calibration.MeasuredMargin.Top;
			// The bottom slider shows the distance from the rendered top margin down to the
			// measured bottom edge; e.g. height 1056, RenderedMargin.Top 48 and
			// MeasuredMargin.Bottom 20 give 988.
			BottomEdge.Value = size.Height - calibration.RenderedMargin.Top - calibration.MeasuredMargin.Bottom;

			_isUpdating = false;
        }

        public CalibrationDialog(PrintSettings printSettings)
		{
			_printSettings = printSettings;
			// The window is its own binding source, so the XAML can bind to Settings.
			this.DataContext = this;

			// Named controls exist only after InitializeComponent. The subscription then refills
			// the controls whenever the settings switch to another print queue.
			this.InitializeComponent();
			this.UpdateFromCurrentPrinter();
			_printSettings.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == "CurrentPrintQueue")
					this.UpdateFromCurrentPrinter();
			};
		}

		/// <summary>
		/// Builds an unscaled canvas the size of the paper, holding ruler lines, marks labelled A,
		/// B and C, and legend text, all spaced in multiples of krulsize.
		/// </summary>
		private Canvas GetCalibrationPage()
		{
			PrintQueueCalibration calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			Canvas canvas;
			Size psize;
			double krulsize;
            double markthick;
            double markoffset;
			Rectangle rectangle;
			TextBlock text;

			canvas = new Canvas();

			psize = calibration.GetPaperSize();
			canvas.Width = psize.Width;
			canvas.Height = psize.Height;

			// One ruler unit: 1 cm (about 37.8) on metric systems, otherwise half an inch (48).
			krulsize = System.Globalization.RegionInfo.CurrentRegion.IsMetric ? 96.0 / 2.54 : 0.5 * 96;
            // A 0.1 mm line; markoffset is half of it, so each line is centred on its coordinate.
            markthick = 96.0 / 254.0;
            markoffset = 0.5 * markthick;

			// The gray guide lines run one krulsize in from the top, bottom and left edges.
			rectangle = new Rectangle()
			{
				Fill = Brushes.Gray,
				Width = canvas.Width,
				Height = markthick,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 0.0);
			Canvas.SetTop(rectangle, krulsize - markoffset);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Gray,
				Width = canvas.Width,
				Height = markthick,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 0.0);
			Canvas.SetTop(rectangle, canvas.Height - krulsize - markoffset);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Gray,
				Width = markthick,
				Height = canvas.Height,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, krulsize - markoffset);
			Canvas.SetTop(rectangle, 0.0);

			// Black marks are drawn twice as thick, 0.2 mm.
			markthick = 2.0 * 96.0 / 254.0;
			markoffset = 0.5 * markthick;

			// Black marks: a short tick at x = 4k across the top band, a long line at x = 7k from
			// k down to height - k, and a short tick at y = 4k across the left band.
			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = markthick,
				Height = krulsize,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 4.0 * krulsize - markoffset);
			Canvas.SetTop(rectangle, 0.0);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = markthick,
				Height = canvas.Height - krulsize * 2.0,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 7.0 * krulsize - markoffset);
			Canvas.SetTop(rectangle, 1.0 * krulsize);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = krulsize,
				Height = markthick,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 0.0);
			Canvas.SetTop(rectangle, 4.0 * krulsize - markoffset);

			/* letter */
			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = krulsize * (2.0 / 5.0),
				Height = markthick,
			};
			// Each 0.4 krulsize bar is centred where a black mark crosses a gray guide: (4k, k),
			// (7k, height - k), (7k, k) and, upright, (k, 4k).
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 4.0 * krulsize - krulsize * (2.0 / 5.0) * 0.5);
			Canvas.SetTop(rectangle, 1.0 * krulsize - markoffset);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = krulsize * (2.0 / 5.0),
				Height = markthick,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 7.0 * krulsize - krulsize * (2.0 / 5.0) * 0.5);
			Canvas.SetTop(rectangle, canvas.Height - 1.0 * krulsize - markoffset);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = krulsize * (2.0 / 5.0),
				Height = markthick,
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 7.0 * krulsize - krulsize * (2.0 / 5.0) * 0.5);
			Canvas.SetTop(rectangle, 1.0 * krulsize - markoffset);

			rectangle = new Rectangle()
			{
				Fill = Brushes.Black,
				Width = markthick,
				Height = krulsize * (2.0 / 5.0),
			};
			canvas.Children.Add(rectangle);
			Canvas.SetLeft(rectangle, 1.0 * krulsize - markoffset);
			Canvas.SetTop(rectangle, 4.0 * krulsize - krulsize * (2.0 / 5.0) * 0.5);

            // An infinite available size makes Measure report each text's natural size, which is
            // used to centre it.
            Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

			text = new TextBlock()
			{
				Text = "B",
				FontSize = 16.0,
				FontWeight = FontWeights.Bold,
			};
			canvas.Children.Add(text);
			text.Measure(size);
			// B is centred on the x = 4k tick, C sits right of the long line at height 7k, and A
			// sits right of the left guide at height 4k.
			Canvas.SetLeft(text, 4.0 * krulsize - text.DesiredSize.Width * 0.5);
			Canvas.SetTop(text, 1.0 * krulsize);

			text = new TextBlock()
			{
				Text = "C",
				FontSize = 16.0,
				FontWeight = FontWeights.Bold,
			};
			canvas.Children.Add(text);
			text.Measure(size);
			Canvas.SetLeft(text, 7.15 * krulsize);
			Canvas.SetTop(text, 7.0 * krulsize - text.DesiredSize.Height * 0.5);

			text = new TextBlock()
			{
				Text = "A",
				FontSize = 16.0,
				FontWeight = FontWeights.Bold,
			};
			canvas.Children.Add(text);
			text.Measure(size);
			Canvas.SetLeft(text, 1.15 * krulsize);
			Canvas.SetTop(text, 4.0 * krulsize - text.DesiredSize.Height * 0.5);

			/* legend */
			text = new TextBlock()
			{
				Text = StringTable.PrinterCalibrationDialog_Top,
				Foreground = Brushes.Gray,
			};
            text.Measure(size);
			canvas.Children.Add(text);
			Canvas.SetLeft(text, (canvas.Width - text.DesiredSize.Width) * 0.5);
			Canvas.SetTop(text, 1.0 * krulsize);

			text = new TextBlock()
			{
				Text = StringTable.PrinterCalibrationDialog_Bottom,
				Foreground = Brushes.Gray,
			};
			text.Measure(size);
			canvas.Children.Add(text);
			Canvas.SetLeft(text, (canvas.Width - text.DesiredSize.Width) * 0.5);
			Canvas.SetTop(text, canvas.Height - text.DesiredSize.Height - 1.0 * krulsize);

			text = new TextBlock()
			{
				Text = StringTable.PrinterCalibrationDialog_Left,
				Foreground = Brushes.Gray,
			};
			text.Measure(size);
			// Rotating -90 about the top-left corner makes the text run upward from its anchor, so
			// a top of (height + width) / 2 centres it vertically; e.g. height 1056 and text width
			// 100 give 578, so the text covers 478 to 578.
			text.RenderTransform = new RotateTransform(-90, 0, 0);
			canvas.Children.Add(text);
			Canvas.SetLeft(text, 1.0 * krulsize);
			Canvas.SetTop(text, (canvas.Height + text.DesiredSize.Width) * 0.5);

			text = new TextBlock()
			{
				Text = StringTable.PrinterCalibrationDialog_Legend,
				TextWrapping = TextWrapping.Wrap,
				MaxWidth = canvas.Width - krulsize * 11,
			};
			canvas.Children.Add(text);
			text.Measure(size);
			Canvas.SetLeft(text, 10.0 * krulsize);
			Canvas.SetTop(text, 10.0 * krulsize);

			return (canvas);
        }

		/// <summary>
		/// Prints the uncorrected sheet on the current queue. The page is never shown on screen, so
		/// it is measured, arranged and laid out by hand. It prints only when ShowDialog returns
		/// true; false or null means the user cancelled.
		/// </summary>
		private void Print_Click(object sender, RoutedEventArgs e)
		{
			var printoptions = new System.Windows.Controls.PrintDialog();
			printoptions.PrintQueue = _printSettings.CurrentPrintQueue;

			Canvas canvas = this.GetCalibrationPage();

			FixedDocument document = new FixedDocument();
			FixedPage page = new FixedPage()
			{
				Width = canvas.Width,
				Height = canvas.Height,
			};
			page.Children.Add(canvas);
			page.Measure(new Size(canvas.Width, canvas.Height));
			page.Arrange(new Rect(new Point(0, 0), new Size(canvas.Width, canvas.Height)));
			page.UpdateLayout();

			PageContent content = new PageContent();
			content.Child = page;
			document.Pages.Add(content);

			var result = printoptions.ShowDialog();
			if ((result.HasValue) && (result.Value))
			{
				printoptions.PrintDocument(document.DocumentPaginator, StringTable.PrinterCalibrationDialog_PrinterCalibrationSheet);
			}
		}

		/// <summary>
		/// Prints the same sheet as Print_Click, but through the transform the current calibration
		/// builds from its rendered top margin, so the printout reflects the values being edited.
		/// </summary>
		private void PrintTest_Click(object sender, RoutedEventArgs e)
		{
			var printoptions = new System.Windows.Controls.PrintDialog();
			printoptions.PrintQueue = _printSettings.CurrentPrintQueue;

			Canvas canvas = this.GetCalibrationPage();

			FixedDocument document = new FixedDocument();
			FixedPage page = new FixedPage()
			{
				Width = canvas.Width,
				Height = canvas.Height,
			};
			page.Children.Add(canvas);
			page.Measure(new Size(canvas.Width, canvas.Height));
			page.Arrange(new Rect(new Point(0, 0), new Size(canvas.Width, canvas.Height)));
			page.UpdateLayout();

			PageContent content = new PageContent();
			content.Child = page;
			document.Pages.Add(content);

			PrintQueueCalibration calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			// Set after layout, which is fine because a RenderTransform does not change layout.
			canvas.RenderTransform = calibration.GetTransform(calibration.RenderedMargin.Top);

			var result = printoptions.ShowDialog();
			if ((result.HasValue) && (result.Value))
			{
				printoptions.PrintQueue = _printSettings.CurrentPrintQueue;
				printoptions.PrintDocument(document.DocumentPaginator, StringTable.PrinterCalibrationDialog_PrinterCalibrationSheet);
			}
		}

		/// <summary>
		/// Edits are already written into the calibration objects as they happen, so finishing only
		/// closes the dialog with a true result.
		/// </summary>
		private void Wizard_Finish(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void Wizard_Cancel(object sender, RoutedEventArgs e)
		{
			// Only printers fetched through GetCalibration have snapshots; each saved field is
			// copied back onto the object PrintSettings.GetCalibration returns for that name.
			foreach (KeyValuePair<string, PrintQueueCalibration> entry in _oldCalibrations)
			{
				PrintQueueCalibration calibration = PrintSettings.GetCalibration(entry.Key);
				PrintQueueCalibration oldCalibration = entry.Value;

				calibration.IsLetter = oldCalibration.IsLetter;
				calibration.RenderedMargin = oldCalibration.RenderedMargin;
				calibration.MeasuredMargin = oldCalibration.MeasuredMargin;
				calibration.PrinterFullName = oldCalibration.PrinterFullName;
			}

			this.DialogResult = false;
		}

		private void Wizard_Help(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Writes the paper type straight into the current printer's calibration, except while the
		/// dialog itself is setting IsChecked.
		/// </summary>
		private void Letter_Checked(object sender, RoutedEventArgs e)
		{
			PrintQueueCalibration calibration;

			if (_isUpdating)
				return;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			calibration.IsLetter = true;
		}

		private void International_Checked(object sender, RoutedEventArgs e)
		{
			PrintQueueCalibration calibration;

			if (_isUpdating)
				return;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			calibration.IsLetter = false;
		}

		private void LeftEdge_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			PrintQueueCalibration calibration;
			Thickness margin;

			if (_isUpdating)
				return;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			// Thickness is a struct, so it is copied, changed and assigned back; changing only the
			// copy would not reach the calibration.
			margin = calibration.MeasuredMargin;
			margin.Left = LeftEdge.Value;
			calibration.MeasuredMargin = margin;
		}

		private void BottomEdge_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			PrintQueueCalibration calibration;
			Thickness margin;

			if (_isUpdating)
				return;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			margin = calibration.MeasuredMargin;
			// Inverse of the value set in UpdateFromCurrentPrinter: height 1056,
			// RenderedMargin.Top 48 and a slider value of 990 give a bottom of 18.
			margin.Bottom = calibration.GetPaperSize().Height - calibration.RenderedMargin.Top - BottomEdge.Value;
			calibration.MeasuredMargin = margin;
		}

		/// <summary>
		/// The top slider value is stored as the measured top margin without conversion, as the
		/// left value is.
		/// </summary>
		private void TopEdge_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			PrintQueueCalibration calibration;
			Thickness margin;

			if (_isUpdating)
				return;

			calibration = GetCalibration(_printSettings.CurrentPrintQueue.FullName);
			margin = calibration.MeasuredMargin;
			margin.Top = TopEdge.Value;
			calibration.MeasuredMargin = margin;
		}
	}
}
