using System.Windows;
using System.Windows.Media;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// The element of the design's root node.
    /// </summary>
    public class RootElement : SceneElement
    {
    }

    /// <summary>
    /// The element of a page node.
    /// </summary>
    public class PageElement : ContainerElement
    {
    }

    /// <summary>
    /// The element of a zone: the area elements are placed, dropped and printed in.
    /// </summary>
    public class ZoneElement : ContainerElement
    {
        protected ZoneDocumentNode ZoneDocumentNode
        {
            get { return DocumentNode as ZoneDocumentNode; }
        }

        public override bool IsDropTarget
        {
            get { return true; }
        }

        public override string Caption
        {
            get { return ZoneDocumentNode.Caption; }
        }

        public bool IsBackSide
        {
            get { return ZoneDocumentNode.IsBackSide; }
        }

        public bool IsEnabled
        {
            get { return ZoneDocumentNode.IsEnabled; }
        }

        public Thickness BleedArea
        {
            get { return ZoneDocumentNode.BleedArea; }
        }

        public Thickness SafeArea
        {
            get { return ZoneDocumentNode.SafeArea; }
        }

        public Geometry CropMask
        {
            get { return ZoneDocumentNode.CropMask; }
        }

        public Geometry BleedAreaMask
        {
            get { return ZoneDocumentNode.BleedAreaMask; }
        }

        public Geometry SafeAreaMask
        {
            get { return ZoneDocumentNode.SafeAreaMask; }
        }

        public DoubleCollection HorizontalSnapLines
        {
            get { return ZoneDocumentNode.HorizontalSnapLines; }
        }

        public DoubleCollection VerticalSnapLines
        {
            get { return ZoneDocumentNode.VerticalSnapLines; }
        }

        /// <summary>
        /// Gets the trimmed area in element coordinates: the zone's crop mask, or else its bounds
        /// less the bleed.
        /// </summary>
        public Geometry GetCropMask()
        {
            if (CropMask != null)
            {
                return CropMask.CloneCurrentValue();
            }
            Thickness bleed = BleedArea;
            return new RectangleGeometry(new Rect(bleed.Left, bleed.Top, System.Math.Max(0, Width - bleed.Left - bleed.Right), System.Math.Max(0, Height - bleed.Top - bleed.Bottom)));
        }
    }
}
