using System.Windows;
using System.Windows.Input;
using Telranix.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.Views;

namespace Telranix.AldeTro.DesignSurface.Tools
{
    /// <summary>
    /// Moves the zone under the view: the artboard scrolls with the pointer.
    /// </summary>
    public class PanTool : Tool
    {
        public PanTool()
            : base(StringTable.Tool_Pan, "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/arrow-move.png", ToolCategory.View)
        {
        }

        public override ToolBehavior CreateToolBehavior(ToolBehaviorContext context)
        {
            return new PanBehavior(context);
        }
    }

    /// <summary>
    /// Scrolls the artboard of a print view while the pointer is dragged (the pan tool, or the
    /// space bar held over another tool).
    /// </summary>
    public class PanBehavior : ToolBehavior
    {
        private Point _startPosition;
        private Point _startCenter;

        public PanBehavior(ToolBehaviorContext context)
            : base(context)
        {
            Cursor = Cursors.Hand;
        }

        private Artboard Artboard
        {
            get { return ActiveView is PrintView ? ((PrintView)ActiveView).Artboard : null; }
        }

        protected override bool OnButtonDown(Point pointerPosition)
        {
            if (Artboard == null || Artboard.ScrollInfo == null)
                return false;
            // The position is taken on the artboard, which does not move while its content scrolls.
            _startPosition = Mouse.GetPosition(Artboard);
            IZoomInfoCenter(out _startCenter);
            return true;
        }

        protected override bool OnDrag(Point dragStartPosition, Point dragCurrentPosition, bool scrollNow)
        {
            if (Artboard == null || Artboard.ScrollInfo == null)
                return false;
            double zoom = Artboard.ScrollInfo.Zoom;
            Vector moved = (Mouse.GetPosition(Artboard) - _startPosition) / zoom;
            Artboard.ScrollInfo.ZoomToCenter(_startCenter - moved, zoom);
            return true;
        }

        protected override bool OnDragEnd(Point dragStartPosition, Point dragEndPosition)
        {
            return Artboard != null;
        }

        private void IZoomInfoCenter(out Point center)
        {
            Telranix.Controls.IZoomInfo info = Artboard.ScrollInfo;
            center = new Point(info.HorizontalOffset / info.Zoom, info.VerticalOffset / info.Zoom);
        }
    }
}
