/*
 * Draws print guides for the view model's active zone element over a design surface. The
 * constructor builds the guide geometries once from the zone: fold lines from its snap lines, crop
 * lines, a bleed region, safe-area lines and the crop mask. Each geometry is frozen and kept in a
 * private property. OnRender finds the nearest ZoomContentPresenter ancestor and clips to the
 * visible viewport mapped into content coordinates. It then paints a translucent white veil that
 * leaves the mask open, tints the bleed region red, and strokes the guides with pens whose
 * thickness is scaled by the inverse zoom.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Views;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.Controls;
using Telranix.Core;

namespace Telranix.AldeTro.DesignSurface.Adorners
{
    /// <summary>
    /// Adorner dessinant les marques de cadre autour du designeur
    /// </summary>
    public class MaskAdorner : Adorner
    {
        /// <summary>
        /// View whose ViewModel supplies the active insertion point; the geometry is read from it
        /// only once, in the constructor.
        /// </summary>
        PrintView _view;
        PrintViewModel _viewModel;

        public MaskAdorner(PrintView view, UIElement adornedElement)
            : base(adornedElement)
        {
            // Turned off so mouse input passes through the guides to the designer underneath.
            IsHitTestVisible = false;

            _view = view;
            // The caches are filled only here, so a later change of the active zone or its areas
            // shows up only in a new adorner instance.
            _viewModel = _view.ViewModel;

            // elt actif
            if (_viewModel.ActiveSceneInsertionPoint is ZoneElement Zone)
            {
                // Fold geometry holds one open figure per snap line, horizontal lines first, then
                // vertical ones.
                FoldsGeometryCache = new PathGeometry();

                //  Les Folds
                foreach (double horsnap in Zone.HorizontalSnapLines)
                {
                    double y = (double)horsnap;

                    double startX = y;
                    double startY = y;

                    // A horizontal fold runs between the left and right bleed edges at the snap
                    // offset. Example: TranslateX 100, TranslateY 50, BleedArea.Left and Right 10,
                    // Width 500, snap 200 gives a line from (110,250) to (590,250).
                    PathFigure horFigure = new PathFigure
                    {
                        StartPoint = new Point((Zone.TranslateX + Zone.BleedArea.Left),
                        Zone.TranslateY + startY),
                    };
                    PathSegmentCollection horLinePSC = horFigure.Segments;
                    LineSegment horLineSegment = new LineSegment
                    {
                        Point = new Point((Zone.TranslateX + Zone.Width) - Zone.BleedArea.Right,
                        Zone.TranslateY + startY)
                    };
                    horLinePSC.Add(horLineSegment);

                    FoldsGeometryCache.Figures.Add(horFigure);
                }
                // Vertical folds mirror the horizontal case: x is TranslateX plus the snap value,
                // and the line runs from the top bleed edge to the bottom bleed edge.
                foreach (double versnap in Zone.VerticalSnapLines)
                {
                    double x = (double)versnap;
                    double startX = x;
                    double startY = x;

                    PathFigure verFigure = new PathFigure
                    {                        
                        StartPoint = new Point(Zone.TranslateX + startX,
                        Zone.TranslateY + Zone.BleedArea.Top),
                    };
                    PathSegmentCollection verLinePSC = verFigure.Segments;
                    LineSegment verLineSegment = new LineSegment
                    {
                        Point = new Point(Zone.TranslateX + startX,
                        (Zone.TranslateY + Zone.Height) - Zone.BleedArea.Bottom)
                    };
                    verLinePSC.Add(verLineSegment);

                    FoldsGeometryCache.Figures.Add(verFigure);
                }

                // Green dash of 5 on, 2 off; the pen is left unfrozen because OnRender rewrites
                // its Thickness each pass.
                FoldsPenCache = new Pen(Brushes.Green, 1);
                FoldsPenCache.DashStyle = new DashStyle(new double[] { 5, 2 }, 0);

                //  Les Crops
                CropPenCache = new Pen(Brushes.Black, 1);
                CropPenCache.DashStyle = new DashStyle(new double[] { 2, 2 }, 0);

                // A crop mask supplied by the zone is copied into a PathGeometry and frozen;
                // otherwise crop lines are derived from the bleed insets.
                if (Zone.CropMask != null)
                {
                    CropGeometryCache = new PathGeometry();
                    CropGeometryCache.AddGeometry(Zone.CropMask);
                    CropGeometryCache.Freeze();
                }
                else
                {
                    // Each side with a positive bleed gives one line that crosses the whole zone,
                    // not just the trim box. Example: left bleed 10 at TranslateX 100 gives a
                    // vertical line at x=110 from TranslateY to TranslateY+Height.
                    var bleedArea = Zone.BleedArea;

                    PathGeometry cropGeometryCache = new PathGeometry();

                    //  Left
                    if (bleedArea.Left.GreaterThan(0))
                    {
                        PathFigure horFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + bleedArea.Left,
                            Zone.TranslateY),
                        };
                        horFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + bleedArea.Left,
                        Zone.TranslateY + Zone.Height),
                        });

                        cropGeometryCache.Figures.Add(horFigure);
                    }

                    //  top
                    if (bleedArea.Top.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX,
                        Zone.TranslateY + bleedArea.Top),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width,
                        Zone.TranslateY + bleedArea.Top)
                        });

                        cropGeometryCache.Figures.Add(verFigure);
                    }

                    //  Right
                    if (bleedArea.Right.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + Zone.Width - bleedArea.Right,
                        Zone.TranslateY),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - bleedArea.Right,
                        Zone.TranslateY + Zone.Height),
                        });

                        cropGeometryCache.Figures.Add(verFigure);
                    }

                    //  Bottom
                    if (bleedArea.Bottom.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX,
                        Zone.TranslateY + Zone.Height - bleedArea.Bottom),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width, 
                       Zone.TranslateY + Zone.Height - bleedArea.Bottom)
                        });

                        cropGeometryCache.Figures.Add(verFigure);
                    }

                    // The geometry is stored only when at least one side had bleed, so with zero
                    // bleed everywhere CropGeometryCache stays null and OnRender skips the crop
                    // stroke.
                    if (!cropGeometryCache.IsEmpty())
                    {
                        CropGeometryCache = cropGeometryCache;
                        CropGeometryCache.Freeze();
                    }
                }

                // les zones bleeds
                if (Zone.BleedAreaMask != null)
                {
                    // Bleed tint from an explicit mask: the zone's bleed mask and its crop mask
                    // are grouped, and the group's default EvenOdd fill paints only where exactly
                    // one of them covers.
                    var bleedGeometryCache = Zone.GetCropMask();


                    GeometryGroup group = new GeometryGroup();
                    // Freezing a group also freezes its children; cloning keeps the zone's own
                    // BleedAreaMask instance out of that freeze.
                    group.Children.Add(Zone.BleedAreaMask.CloneCurrentValue());
                    group.Children.Add(bleedGeometryCache);

                    BleedGeometryCache = group;

                    BleedGeometryCache.Freeze();
                }
                else
                {
                    // safeArea
                    var safeArea = new Thickness(0);


                    // In this branch the figures serve only as a test: a bleed tint is produced
                    // only when at least one SafeArea side is positive.
                    PathGeometry bleedGeometryCache = new PathGeometry();

                    if (Zone.SafeArea.Left.GreaterThan(0))
                    {
                        PathFigure horFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                            Zone.TranslateY + safeArea.Top),
                        };
                        horFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        bleedGeometryCache.Figures.Add(horFigure);
                    }

                    if (Zone.SafeArea.Top.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + safeArea.Top),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + safeArea.Top)
                        });

                        bleedGeometryCache.Figures.Add(verFigure);
                    }

                    if (Zone.SafeArea.Right.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + safeArea.Top),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        bleedGeometryCache.Figures.Add(verFigure);
                    }

                    if (Zone.SafeArea.Bottom.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right, 
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        bleedGeometryCache.Figures.Add(verFigure);
                    }

                    if (!bleedGeometryCache.IsEmpty())
                    {
                        var cropGeometryCache = Zone.GetCropMask();

                        GeometryGroup group = new GeometryGroup();
                        // Zone bounds grouped with the crop mask; under EvenOdd the tint covers
                        // the bounds area that the mask does not overlap.
                        group.Children.Add(new RectangleGeometry
                        {
                            Rect = Zone.GetBounds(),
                        });
                        group.Children.Add(cropGeometryCache);

                        BleedGeometryCache = group;

                        BleedGeometryCache.Freeze();
                    }
                }

                // Safe-area lines use a solid orange pen with no dash, kept unfrozen for the
                // thickness update in OnRender.
                SafeAreaPenCache = new Pen(
                                  Brushes.Orange,
                                  1);

                // A supplied safe-area mask is used as is; otherwise four lines are drawn at the
                // combined insets.
                if (Zone.SafeAreaMask != null)
                {
                    SafeAreaGeometryCache = new PathGeometry();
                    SafeAreaGeometryCache.AddGeometry(Zone.SafeAreaMask);
                    SafeAreaGeometryCache.Freeze();
                }
                else
                {
                    // The safe boundary is measured from the zone edge as safe plus bleed on each
                    // side. Example: bleed 10 and safe 5 on the left at TranslateX 100 put the
                    // left line at x=115.
                    var safeArea = new Thickness(Zone.SafeArea.Left + Zone.BleedArea.Left,
                        Zone.SafeArea.Top + Zone.BleedArea.Top,
                        Zone.SafeArea.Right + Zone.BleedArea.Right,
                        Zone.SafeArea.Bottom + Zone.BleedArea.Bottom);


                    PathGeometry safeAreaGeometryCache = new PathGeometry();

                    // A side gets a line only if its SafeArea value is positive. Each line stops
                    // at the neighbouring insets, so all four together form a closed rectangle.
                    if (Zone.SafeArea.Left.GreaterThan(0))
                    {
                        PathFigure horFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                            Zone.TranslateY + safeArea.Top),
                        };
                        horFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        safeAreaGeometryCache.Figures.Add(horFigure);
                    }

                    if (Zone.SafeArea.Top.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + safeArea.Top),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + safeArea.Top)
                        });

                        safeAreaGeometryCache.Figures.Add(verFigure);
                    }

                    if (Zone.SafeArea.Right.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + safeArea.Top),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        safeAreaGeometryCache.Figures.Add(verFigure);
                    }

                    if (Zone.SafeArea.Bottom.GreaterThan(0))
                    {
                        PathFigure verFigure = new PathFigure
                        {
                            StartPoint = new Point(Zone.TranslateX + safeArea.Left,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom),
                        };
                        verFigure.Segments.Add(new LineSegment
                        {
                            Point = new Point(Zone.TranslateX + Zone.Width - safeArea.Right,
                        Zone.TranslateY + Zone.Height - safeArea.Bottom)
                        });

                        safeAreaGeometryCache.Figures.Add(verFigure);
                    }

                    // Without any positive safe side, SafeAreaGeometryCache stays null and nothing
                    // orange is drawn.
                    if (!safeAreaGeometryCache.IsEmpty())
                    {
                        SafeAreaGeometryCache = safeAreaGeometryCache;
                        SafeAreaGeometryCache.Freeze();
                    }
                }

                // The crop mask becomes the opening in the white veil; OnRender pairs it with the
                // viewport rectangle.
                MaskGeometryCache = Zone.GetCropMask();
                MaskGeometryCache.Freeze();
            }
        }

        /// <summary>
        /// The cache properties below are written only in the constructor and read in OnRender; any
        /// left unassigned stay null.
        /// </summary>
        PathGeometry SafeAreaGeometryCache
        {
            get; set;
        }

        Geometry BleedGeometryCache
        {
            get; set;
        }

        PathGeometry CropGeometryCache
        {
            get; set;
        }

        PathGeometry FoldGeometryCache
        {
            get; set;
        }

        Geometry MaskGeometryCache
        {
            get; set;
        }


        PathGeometry FoldsGeometryCache
        {
            get; set;
        }

        /// <summary>
        /// Pens are not frozen, since OnRender assigns Thickness on them every pass.
        /// </summary>
        Pen CropPenCache
        {
            get; set;
        }

        Pen BleedPenCache
        {
            get; set;
        }

        Pen SafeAreaPenCache
        {
            get; set;
        }

        Pen BottomPenCache
        {
            get; set;
        }

        Pen FoldsPenCache
        {
            get; set;
        }

        /// <summary>
        /// Draws in this order: veil, bleed tint, crop lines, fold lines, safe lines. Every drawing
        /// step runs inside one clip, which is pushed once and popped once.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            GeometryGroup group = new GeometryGroup();
            ZoomContentPresenter zcp = null;
            double zoom = 1;
            // Walks up the visual tree to the nearest ZoomContentPresenter to get the zoom. The
            // adorned element is expected to have such an ancestor, because zcp is dereferenced
            // below without a check.
            for (UIElement elt = VisualTreeHelper.GetParent(AdornedElement) as UIElement; elt != null; elt = VisualTreeHelper.GetParent(elt) as UIElement)
            {

                if (elt is ZoomContentPresenter)
                {
                    zcp = elt as ZoomContentPresenter;
                    zoom = zcp.Zoom;

                    RectangleGeometry rg = new RectangleGeometry(new Rect(0, 0, zcp.ActualWidth, zcp.ActualHeight));
                    break;
                }
            }

            RectangleGeometry rg1 = new RectangleGeometry(new Rect(0, 0, zcp.ActualWidth, zcp.ActualHeight));

            // The presenter's size is grown by its margins on every side. Example: RenderSize
            // 800x600 with margin 20 all round gives Rect(-20,-20,840,640).
            Rect result = new Rect(zcp.RenderSize);

            result.X -= zcp.Margin.Left;
            result.Width += zcp.Margin.Left + zcp.Margin.Right;
            result.Y -= zcp.Margin.Top;
            result.Height += zcp.Margin.Top + zcp.Margin.Bottom;

            RectangleGeometry reg = new RectangleGeometry(result);

            // The forward matrix scales content by zoom and moves the scroll offset to the
            // viewport centre. Its inverse maps the screen-sized rectangle back into content
            // coordinates. Example: zoom 2, HorizontalOffset 400, ViewportWidth 800 makes the x
            // translation 0, so x from -20 to 820 becomes -10 to 410.
            reg.Transform = new MatrixTransform(new Matrix(zoom, 0, 0, zoom, -zcp.HorizontalOffset + zcp.ViewportWidth * 0.5, -zcp.VerticalOffset + zcp.ViewportHeight * 0.5)).Inverse as Transform;

            // The clip keeps the veil, tint and guides inside the visible area; it must be
            // balanced by the Pop at the end.
            dc.PushClip(reg);

            // A clone is added so the clip geometry itself is not placed into the group. The
            // group's EvenOdd fill then veils the viewport everywhere except where the mask lies.
            group.Children.Add(reg.CloneCurrentValue());
            group.Children.Add(MaskGeometryCache);

            // White at alpha 0x80, about half opacity, with no outline.
            dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)), null, group);

            if (BleedGeometryCache != null)
            {
                // Red at alpha 0x40, about a quarter opacity, filled without a pen.
                dc.DrawGeometry(new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0x00, 0x00)), null, BleedGeometryCache);
            }

            if (CropGeometryCache != null)
            {
                // Thickness is divided by zoom so the stroke stays about one unit wide on screen;
                // at zoom 4 it is set to 0.25.
                CropPenCache.Thickness = 1.0 / zoom;
                dc.DrawGeometry(null, CropPenCache, CropGeometryCache);
            }

            if (FoldsGeometryCache != null)
            {
                FoldsPenCache.Thickness = 1.0 / zoom;
                dc.DrawGeometry(null, FoldsPenCache, FoldsGeometryCache);
            }

            if (SafeAreaGeometryCache != null)
            {
                SafeAreaPenCache.Thickness = 1.0 / zoom;
                dc.DrawGeometry(null, SafeAreaPenCache, SafeAreaGeometryCache);
            }

            // Removes the clip pushed before drawing, leaving the context balanced for later
            // drawing.
            dc.Pop();
        }
    }
}
