using System.Windows;
using System.Windows.Media;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// How far one printer's output lies off the page it is sent: the margins at which the guides of
    /// the calibration sheet are drawn (RenderedMargin) and those the user measured on the printed
    /// sheet (MeasuredMargin), on A4 or Letter paper. Sizes are in 1/96 inch.
    /// </summary>
    public class PrintQueueCalibration
    {
        public PrintQueueCalibration()
        {
            // The guides of the sheet lie one guide unit (1 cm, or half an inch) from the edges.
            double guide = System.Globalization.RegionInfo.CurrentRegion.IsMetric ? 96.0 / 2.54 : 0.5 * 96;
            IsLetter = !System.Globalization.RegionInfo.CurrentRegion.IsMetric;
            RenderedMargin = new Thickness(guide);
            MeasuredMargin = new Thickness(guide);
        }

        public string PrinterFullName { get; set; }

        public bool IsLetter { get; set; }

        public Thickness RenderedMargin { get; set; }

        public Thickness MeasuredMargin { get; set; }

        public Size GetPaperSize()
        {
            return IsLetter ? new Size(8.5 * 96, 11 * 96) : new Size(210 * 96 / 25.4, 297 * 96 / 25.4);
        }

        public PrintQueueCalibration Clone()
        {
            return (PrintQueueCalibration)MemberwiseClone();
        }

        /// <summary>
        /// The correction for this printer: the distance between the top and bottom guides is scaled
        /// from the measured to the rendered one around the line at <paramref name="top"/>, then the
        /// page is moved by what the left and top guides were found off.
        /// </summary>
        public Transform GetTransform(double top)
        {
            double height = GetPaperSize().Height;
            double rendered = height - RenderedMargin.Top - RenderedMargin.Bottom;
            double measured = height - MeasuredMargin.Top - MeasuredMargin.Bottom;
            Matrix matrix = Matrix.Identity;
            if (measured > 0)
                matrix.ScaleAt(1, rendered / measured, 0, top);
            matrix.Translate(RenderedMargin.Left - MeasuredMargin.Left, RenderedMargin.Top - MeasuredMargin.Top);
            return new MatrixTransform(matrix);
        }
    }
}
