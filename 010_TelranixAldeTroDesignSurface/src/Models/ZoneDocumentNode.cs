using System;
using System.Windows;
using System.Windows.Media;
using Telranix.DesignSurface;

namespace Telranix.AldeTro.DesignSurface.Models
{
    /// <summary>
    /// The root of a design: the paper kind and orientation it was made for, and its pages.
    /// </summary>
    public class RootDocumentNode : DocumentNode
    {
        public int PaperKindId { get; set; }

        public bool IsLandscape { get; set; }

        public Version Version { get; set; }
    }

    /// <summary>
    /// One printable side or panel of a page, with its bleed and safe areas, its masks and the
    /// snap lines of its folds.
    /// </summary>
    public class ZoneDocumentNode : ContainerDocumentNode
    {
        private DoubleCollection _horizontalSnapLines = new DoubleCollection();
        private DoubleCollection _verticalSnapLines = new DoubleCollection();

        public ZoneDocumentNode()
        {
            IsEnabled = true;
        }

        public bool IsBackSide { get; set; }

        public bool IsEnabled { get; set; }

        public Thickness BleedArea { get; set; }

        public Thickness SafeArea { get; set; }

        public Geometry CropMask { get; set; }

        public Geometry BleedAreaMask { get; set; }

        public Geometry SafeAreaMask { get; set; }

        public DoubleCollection HorizontalSnapLines
        {
            get { return _horizontalSnapLines; }
            set { _horizontalSnapLines = value ?? new DoubleCollection(); }
        }

        public DoubleCollection VerticalSnapLines
        {
            get { return _verticalSnapLines; }
            set { _verticalSnapLines = value ?? new DoubleCollection(); }
        }
    }
}
