/*
 * Builds WPF preview scenes of printed cards: a flat card, cards folded along the top or the side,
 * and a pair of flat cards stacked vertically. Each builder stacks Grids of layers: a white base
 * with a gradient edge, an optional image, and translucent ambient shading. It adds separate
 * blurred shadow strips, then gives every Grid a MatrixTransform whose rows are the images of the
 * local x and y axes, which skews the layers into a pseudo-3D pose. The transformed bounds are
 * unioned to size the returned Canvas, and each child is offset so the union's top-left sits at
 * the canvas origin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace Telranix.AldeTro.Data
{
    public class ModelPreviewer
    {
        /// <summary>
        /// Stroke for every overlay layer. These layers keep the same 1-unit stroke thickness as
        /// the white base beneath them, so their sizes and insets line up, but they draw nothing
        /// along the edge.
        /// </summary>
        private static Brush s_transparentBrush = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Two-stop linear gradient. With the default relative mapping, points are fractions of the
        /// painted element's bounds, so (0,0) is its top-left and (1,1) its bottom-right.
        /// </summary>
        private static Brush CreateGradient(Point startPoint, System.Windows.Media.Color startColor, double startOffset, Point endPoint, System.Windows.Media.Color endColor, double endOffset)
        {
            return new LinearGradientBrush()
            {
                StartPoint = startPoint,
                EndPoint = endPoint,
                GradientStops =
                {
                    new GradientStop() {Color = startColor, Offset = startOffset},
                    new GradientStop() {Color = endColor, Offset = endOffset}
                }
            };
        }

        /// <summary>
        /// Given a geometry, a Path stretches it to fill the requested size, so the clip sets the
        /// outline and its own coordinates only set proportions. Without one, a plain Rectangle of
        /// that size is used. Both get the same fill and stroke.
        /// </summary>
        public static Shape GetShape(Size size, Geometry clip, Brush brush, double strokeThickness = 0, Brush stroke = null)
        {
            if (clip != null)
            {
                return new Path()
                {
                    Data = clip,
                    Width = size.Width,
                    Height = size.Height,
                    Stretch = Stretch.Fill,
                    Fill = brush,
                    StrokeThickness = strokeThickness,
                    Stroke = stroke
                };
            }
            return new Rectangle()
            {
                Width = size.Width,
                Height = size.Height,
                Fill = brush,
                StrokeThickness = strokeThickness,
                Stroke = stroke
            };            
        }

        /// <summary>
        /// Runs from transparent at one corner to black at alpha 32 of 255 at the opposite corner,
        /// giving soft shading. Unflipped it runs top-left to bottom-right; flipped it runs
        /// top-right to bottom-left.
        /// </summary>
        public static Brush GetAmbientBrush(bool flip = false)
        {
            return CreateGradient(flip ? new Point(1, 0) : new Point(0, 0),
                System.Windows.Media.Color.FromArgb(0, 0, 0, 0),
                0,

                flip ? new Point(0, 1) : new Point(1, 1),
                System.Windows.Media.Color.FromArgb(32, 0, 0, 0),
                1);
        }

        /// <summary>
        /// Same colours as GetAmbientBrush and identical when not flipped. Flipped, it runs
        /// bottom-left to top-right, the reverse direction of GetAmbientBrush(true).
        /// </summary>
        public static Brush GetAmbientBrush2(bool flip = false)
        {
            return CreateGradient(flip ? new Point(0, 1) : new Point(0, 0),
                System.Windows.Media.Color.FromArgb(0, 0, 0, 0),
                0,

                flip ? new Point(1, 0) : new Point(1, 1),
                System.Windows.Media.Color.FromArgb(32, 0, 0, 0),
                1);
        }

        /// <summary>
        /// Top-to-bottom gradient between two colours at alpha 102 of 255, used as the visible edge
        /// of each white base layer.
        /// </summary>
        public static Brush GetBorderBrush()
        {
            return CreateGradient(new Point(0.5, 0),
                System.Windows.Media.Color.FromArgb(102, 85, 127, 127),
                0,

                new Point(0.5, 1),
                System.Windows.Media.Color.FromArgb(102, 4, 35, 35),
                1);
        }

        /// <summary>
        /// Vertical fade from black at alpha 80 to transparent. By default the dark stop is at the
        /// top (offset 0); invert swaps the offsets so the dark end sits at the bottom.
        /// </summary>
        public static Brush GetShadowBrush(bool invert = false)
        {
            return CreateGradient(new Point(0.5, 0),
                System.Windows.Media.Color.FromArgb(80, 0, 0, 0),
                invert ? 1 : 0,

                new Point(0.5, 1),
                System.Windows.Media.Color.FromArgb(0, 0, 0, 0),
                 invert ? 0 : 1);
        }

        /// <summary>
        /// Opaque left-to-right grey gradient (200 to 240 per channel), used for the plain inner
        /// face of a folded card seen from outside.
        /// </summary>
        public static Brush GetInsideBrush()
        {
            return CreateGradient(new Point(0, 0),
                System.Windows.Media.Color.FromArgb(255, 200, 200, 200),
                0,

                new Point(1, 0),
                System.Windows.Media.Color.FromArgb(255, 240, 240, 240),
                1);
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so this Border has no left edge. In the
        /// side-folded Inside view, both panels' left edges lie on the fold at x = 0, so no line is
        /// drawn there.
        /// </summary>
        public static Border GetBorder(Size size, Brush brush, double strokeThickness = 0, Brush stroke = null)
        {
            return new Border()
            {
                Width = size.Width,
                Height = size.Height,
                Background = brush,
                BorderThickness = new Thickness(0, strokeThickness, strokeThickness, strokeThickness),
                BorderBrush = stroke
            };
        }

        /// <summary>
        /// Border with no top edge. In the top-folded Inside view, both panels share their top edge
        /// along the fold line, so that edge stays unstroked.
        /// </summary>
        public static Border GetVBorder(Size size, Brush brush, double strokeThickness = 0, Brush stroke = null)
        {
            return new Border()
            {
                Width = size.Width,
                Height = size.Height,
                Background = brush,
                BorderThickness = new Thickness(strokeThickness, 0, strokeThickness, strokeThickness),
                BorderBrush = stroke
            };
        }

        /// <summary>
        /// Models a card folded along its top edge: a front panel and a back panel hinged on the
        /// same top edge, each with a blurred shadow strip hanging below it. Angles are in degrees.
        /// anglex_front tilts the shared fold line, and angley_front and angley_back set the
        /// direction of each panel's vertical axis.
        /// </summary>
        public static Canvas GetTopFoldedGreetingCard(PreviewSide side, Size size, ImageSource frontImage, double anglex_front = -8, double angley_front = -5, double angley_back = 6, double angle_shadow = -45, double scale_shadow = 0.3)
        {
            Canvas ret = new Canvas();

            // Shadow strips are a fraction of the card height: with height 150 and the default 0.3
            // they are 45 tall.
            double shadowHeight = size.Height * scale_shadow;
            // Inside replaces the caller's angley_front and angley_back with fixed values and
            // mirrors the tilt and shadow angles. Back mirrors all four angles.
            if (side == PreviewSide.Inside)
            {
                anglex_front = -anglex_front;
                angley_front = 8;
                angley_back = -24;
                angle_shadow = -angle_shadow;
            }
            else if (side == PreviewSide.Back)
            {
                anglex_front = -anglex_front;
                angley_front = -angley_front;
                angley_back = -angley_back;
                angle_shadow = -angle_shadow;
            }

            // Layers paint in insertion order: white base, then the optional image, then ambient
            // shading on top.
            Grid gr_front = new Grid() { Width = size.Width, Height = size.Height };
            if (side == PreviewSide.Inside)
            {
                gr_front.Children.Add(GetVBorder(size, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                {
                    // The same image feeds both panels of the open inside. Here it uses ScaleY 2
                    // and TranslateY -1; on the back panel it uses ScaleY -2 and TranslateY 1.
                    gr_front.Children.Add(GetVBorder(size, new ImageBrush()
                    {
                        ImageSource = frontImage,
                        RelativeTransform = new CompositeTransform() { TranslateY = -1, ScaleY = 2 }.TransformGroup
                    }, 1, s_transparentBrush));
                }
                gr_front.Children.Add(GetVBorder(size, GetAmbientBrush(), 1, s_transparentBrush));
            }
            else
            {
                gr_front.Children.Add(GetShape(size, null, new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                    gr_front.Children.Add(GetShape(size, null, new ImageBrush() {ImageSource = frontImage}, 1, s_transparentBrush));
                gr_front.Children.Add(GetShape(size, null, GetAmbientBrush(), 1, s_transparentBrush));
            }

            Grid gr_back = new Grid() { Width = size.Width, Height = size.Height };
            if (side == PreviewSide.Inside)
            {
                gr_back.Children.Add(GetVBorder(size, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                {
                    gr_back.Children.Add(GetVBorder(size, new ImageBrush()
                    {
                        ImageSource = frontImage,
                        RelativeTransform = new CompositeTransform()
                        {
                            TranslateY = 1,
                            ScaleY = -2
                        }.TransformGroup
                    }, 1, s_transparentBrush));
                }
                // The back panel's shading runs bottom-left to top-right, unlike the front panel's
                // top-left to bottom-right.
                gr_back.Children.Add(GetVBorder(size, GetAmbientBrush2(true), 1, s_transparentBrush));
            }
            else
            {
                // Outside views show the back panel only as the plain grey inner face.
                gr_back.Children.Add(GetShape(size, null, GetInsideBrush(), 1, GetBorderBrush()));
            }

            Grid gr_behind_front = new Grid() { Width = size.Width, Height = shadowHeight };
            Grid gr_behind_back = new Grid() { Width = size.Width, Height = shadowHeight };

            // Both shadows are darkest at their top, where they meet a panel's bottom edge, and
            // fade downward. The blur softens their outline.
            gr_behind_front.Background = GetShadowBrush();
            gr_behind_back.Background = GetShadowBrush();

            gr_behind_front.Effect = new BlurEffect() { Radius = 5 };
            gr_behind_back.Effect = new BlurEffect() { Radius = 5 };

            // Children paint in insertion order, so each shadow goes in before the panel that
            // covers it and the front panel ends on top.
            if (side != PreviewSide.Inside)
                ret.Children.Add(gr_behind_back);
            ret.Children.Add(gr_back);
            ret.Children.Add(gr_behind_front);
            ret.Children.Add(gr_front);

            // rv is the image of the local x axis, shared by both panels and shadows so their top
            // edges all run along the fold line. With the default -8 degrees it is about (0.990,
            // -0.139): a 100-wide panel's top-right corner lands at (99.0, -13.9), rising to the
            // right. Inside and Back turn it into +8 degrees, about (0.990, 0.139).
            Vector rv = new RotateTransform() { Angle = anglex_front }.Value.Transform(new Vector(1, 0));
            Vector rv2 = new CompositeTransform() { Rotation = angley_front }.Transform(new Vector(0, 1));

            // The back panel's y axis starts from (0, -1) on Inside, so it opens upward above the
            // fold, and from (0, 1) otherwise, so it lies behind the front. Scaling by 0.83
            // shortens it to 83% of the card height.
            Vector back_anchor = new CompositeTransform() { Rotation = angley_back }.Transform(new Vector(0, side == PreviewSide.Inside ? -1 : 1));
            back_anchor *= 0.83;
            // shadow_anchor becomes each shadow strip's y axis. Normalizing keeps it at unit
            // length, so a strip stays shadowHeight long in that direction.
            Vector shadow_anchor = new CompositeTransform() { Rotation = angle_shadow }.Transform(new Vector(0, -1));
            shadow_anchor.Normalize();

            // Matrix(m11, m12, m21, m22, dx, dy) maps local (x, y) to (x*m11 + y*m21 + dx, x*m12 +
            // y*m22 + dy). The first pair is where the x axis goes and the second where the y axis
            // goes. Front and back have no offset, so both hinge at the origin along rv.
            gr_front.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, rv2.X, rv2.Y, 0, 0) };
            gr_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, back_anchor.X, back_anchor.Y, 0, 0) };
            // Each shadow's offset is its panel's y axis times the card height, which is where
            // that panel's local corner (0, height) lands. The strip therefore hangs from that
            // panel's bottom edge.
            gr_behind_front.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, shadow_anchor.X, shadow_anchor.Y, rv2.X * size.Height, rv2.Y * size.Height) };
            gr_behind_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, shadow_anchor.X, shadow_anchor.Y, back_anchor.X * size.Height, back_anchor.Y * size.Height) };

            Rect rc = new Rect(new Point(0, 0), size);
            Rect rc2 = new Rect(0, 0, size.Width, shadowHeight);

            // These are axis-aligned bounds of the transformed layers. oldMinX and oldMaxX record
            // the panels' horizontal extent before the shadow is added.
            Rect rbb = gr_front.RenderTransform.TransformBounds(rc);
            rbb.Union(gr_back.RenderTransform.TransformBounds(rc));
            double oldMinX = rbb.X, oldMaxX = rbb.Right;

            // Only the front shadow counts toward the bounds; gr_behind_back, which Inside never
            // adds to the canvas, does not.
            rbb.Union(gr_behind_front.RenderTransform.TransformBounds(rc2));

            // multx is how far the shadow reaches past the panels horizontally. It is measured on
            // the right for Back and on the left for the other sides, and the canvas is widened by
            // that amount.
            double multx = side == PreviewSide.Back ? Math.Abs(Math.Max(rbb.Right, oldMaxX) - oldMaxX) : Math.Abs(Math.Min(rbb.X, oldMinX) - oldMinX);
            ret.Width = rbb.Width + multx;
            ret.Height = rbb.Height;

            foreach (UIElement grr in ret.Children)
            {
                // Transformed points can have negative coordinates. Shifting by -rbb.X and -rbb.Y
                // moves the union's top-left to the canvas origin, and on Back every child is also
                // pushed right by multx.
                Canvas.SetLeft(grr, -rbb.X + (side == PreviewSide.Back ? multx : 0));
                Canvas.SetTop(grr, -rbb.Y);
            }

            return ret;
        }

        /// <summary>
        /// Models a card folded along its left edge: front and back panels share the vertical fold
        /// at x = 0, and one blurred shadow hangs below. angle_front and angle_back tilt each
        /// panel's horizontal axis, and scaleX_back shortens the back panel's axis.
        /// </summary>
        public static Canvas GetSideFoldedGreetingCard(PreviewSide side, Size size, ImageSource frontImage, double angle_front = -8, double angle_back = -24, double angle_shadow = -45, double scaleX_back = 0.8, double scaleY_shadow = 0.3)
        {
            Canvas ret = new Canvas();

            // Inside mirrors only the front angle and leaves the back and shadow angles as given.
            // Back mirrors all three.
            if (side == PreviewSide.Inside)
            {
                angle_front = -angle_front;
            }
            else if (side == PreviewSide.Back)
            {
                angle_front = -angle_front;
                angle_back = -angle_back;
                angle_shadow = -angle_shadow;
            }

            double shadowHeight = size.Height * scaleY_shadow;

            Grid gr_front = new Grid() { Width = size.Width, Height = size.Height };
            if (side == PreviewSide.Inside)
            {
                gr_front.Children.Add(GetBorder(size, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                {
                    // For the open inside, the same image is spread over both panels. The front
                    // brush uses ScaleX 2 and TranslateX -1, and the back brush uses ScaleX -2 and
                    // TranslateX 1.
                    gr_front.Children.Add(GetBorder(size, new ImageBrush()
                    {
                        ImageSource = frontImage,
                        RelativeTransform = new CompositeTransform() { TranslateX = -1, ScaleX = 2 }.TransformGroup
                    }, 1, s_transparentBrush));
                }
                gr_front.Children.Add(GetBorder(size, GetAmbientBrush(), 1, s_transparentBrush));
            }
            else
            {
                gr_front.Children.Add(GetShape(size, null, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                {
                    ImageBrush ib = new ImageBrush() {ImageSource = frontImage};
                    // On Back the front panel's x axis points left (see rv below), and this brush
                    // is set with ScaleX -1 and TranslateX 1.
                    if (side == PreviewSide.Back)
                    {
                        ib.RelativeTransform = new CompositeTransform()
                        {
                            ScaleX = -1,
                            TranslateX = 1
                        }.TransformGroup;
                    }
                    gr_front.Children.Add(GetShape(size, null, ib, 1, s_transparentBrush));
                }
                gr_front.Children.Add(GetShape(size, null, GetAmbientBrush(), 1, s_transparentBrush));
            }

            Grid gr_behind_back = new Grid() { Width = size.Width, Height = shadowHeight };
            // The single shadow strip is a Rectangle filled with the shadow gradient, dark along
            // its top edge.
            Shape shp = GetShape(new Size(size.Width, shadowHeight), null, GetShadowBrush(), 0, null);
            gr_behind_back.Children.Add(shp);

            gr_behind_back.Effect = new BlurEffect() { Radius = 5 };

            Grid gr_back = new Grid() { Width = size.Width, Height = size.Height };
            if (side == PreviewSide.Inside)
            {
                gr_back.Children.Add(GetBorder(size, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
                if (frontImage != null)
                {
                    gr_back.Children.Add(GetBorder(size, new ImageBrush()
                    {
                        ImageSource = frontImage,
                        RelativeTransform = new CompositeTransform()
                        {
                            TranslateX = 1,
                            ScaleX = -2
                        }.TransformGroup
                    }, 1, s_transparentBrush));
                }
                // The back panel's shading uses GetAmbientBrush(true), running top-right to
                // bottom-left.
                gr_back.Children.Add(GetBorder(size, GetAmbientBrush(true), 1, s_transparentBrush));
            }
            else
            {
                gr_back.Children.Add(GetShape(size, null, GetInsideBrush(), 1, GetBorderBrush()));
            }

            // Paint order is shadow, then back panel, then front panel on top.
            ret.Children.Add(gr_behind_back);
            ret.Children.Add(gr_back);
            ret.Children.Add(gr_front);

            // On Back the front's x axis starts at (-1, 0), so that panel extends left of the
            // fold. With the default -8 degrees on the default side, rv is about (0.990, -0.139).
            Vector rv = new RotateTransform() { Angle = angle_front }.Value.Transform(new Vector(side == PreviewSide.Back ? -1 : 1, 0));

            CompositeTransform cmp = new CompositeTransform() { Rotation = angle_back };
            // The back panel's x axis starts at (1, 0) only for PreviewSide's zero value and at
            // (-1, 0) for every other side. It is then scaled to scaleX_back of its length, so
            // with 0.8 a 100-wide panel reaches about 80 units from the fold.
            Vector rv2 = cmp.Transform(new Vector(side != default(PreviewSide) ? -1 : 1, 0));
            rv2 *= scaleX_back;

            Vector shadow_anchor = new CompositeTransform() { Rotation = angle_shadow }.Transform(new Vector(0, -1));

            // Both panels keep (0, 1) as their y axis, so vertical edges stay upright and only
            // horizontal edges slope. With no offset, both hinge on the fold at x = 0.
            gr_front.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, 0, 1, 0, 0) };
            gr_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv2.X, rv2.Y, 0, 1, 0, 0) };
            // The shadow's offset (0, card height) is the bottom of the fold line. On Inside it
            // follows the back panel's bottom edge through rv2; otherwise it follows the front's
            // bottom edge through rv.
            gr_behind_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(side == PreviewSide.Inside ? rv2.X : rv.X, side == PreviewSide.Inside ? rv2.Y : rv.Y, shadow_anchor.X, shadow_anchor.Y, 0, size.Height) };

            Rect rc = new Rect(new Point(0, 0), size);
            Rect rc2 = new Rect(0, 0, size.Width, shadowHeight);

            // Uses the same bounding and offset scheme as the top-folded card: the panels' extent
            // is recorded first, then the shadow is added, and multx measures its horizontal
            // overhang.
            Rect rbb = gr_front.RenderTransform.TransformBounds(rc);
            rbb.Union(gr_back.RenderTransform.TransformBounds(rc));
            double oldMinX = rbb.X, oldMaxX = rbb.Right;
            rbb.Union(gr_behind_back.RenderTransform.TransformBounds(rc2));

            double multx = (side == PreviewSide.Back ? Math.Abs(Math.Max(rbb.Right, oldMaxX) - oldMaxX) : Math.Abs(Math.Min(rbb.X, oldMinX) - oldMinX));
            ret.Width = rbb.Width + multx;
            ret.Height = rbb.Height;

            foreach (UIElement grr in ret.Children)
            {
                Canvas.SetLeft(grr, -rbb.X + (side == PreviewSide.Back ? multx : 0));
                Canvas.SetTop(grr, -rbb.Y);
            }

            return ret;
        }

        /// <summary>
        /// Builds a flat single card with one shadow. frontImage may be any brush, and clip
        /// optionally gives the card an outline shape. Only Back changes the angles, mirroring
        /// both.
        /// </summary>
        public static Canvas GetBlankCard(PreviewSide side, Size size, Brush frontImage, Geometry clip = null, double angle_front = -8, double angle_shadow = -45, double scaleY_shadow = 0.3)
        {
            Canvas ret = new Canvas();

            double shadowHeight = size.Height * scaleY_shadow;

            if (side == PreviewSide.Back)
            {
                angle_front = -angle_front;
                angle_shadow = -angle_shadow;
            }

            // A geometry with empty bounds counts as no clip, so Rectangles are used instead.
            bool hasClip = clip != null && !clip.Bounds.IsEmpty;
            Grid gr_front = new Grid() { Width = size.Width, Height = size.Height };
            // Each layer gets its own clone of the clip geometry.
            gr_front.Children.Add(GetShape(size, hasClip ? clip.CloneCurrentValue() : null, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
            if (frontImage != null)
                gr_front.Children.Add(GetShape(size, hasClip ? clip.CloneCurrentValue() : null, frontImage, 1, s_transparentBrush));
            gr_front.Children.Add(GetShape(size, hasClip ? clip.CloneCurrentValue() : null, GetAmbientBrush(), 1, s_transparentBrush));


            Shape shp;
            Grid gr_behind_back = new Grid() { Width = size.Width, Height = shadowHeight };
            // The shadow uses the same outline, flipped vertically about its centre by ScaleY -1
            // like a reflection. GetShadowBrush(true) puts the dark end at the bottom, and the
            // flip carries it back to the top, so the strip is still darkest where it meets the
            // card.
            shp = GetShape(new Size(size.Width, shadowHeight), hasClip ? clip.CloneCurrentValue() : null, GetShadowBrush(true), 0, null);
            gr_behind_back.Children.Add(shp);
            shp.RenderTransformOrigin = new Point(0.5, 0.5);
            shp.RenderTransform = new ScaleTransform() { ScaleY = -1 };

            gr_behind_back.Effect = new BlurEffect() { Radius = 5 };

            ret.Children.Add(gr_behind_back);
            ret.Children.Add(gr_front);

            // With the defaults, rv is about (0.990, -0.139). A 100 x 150 card's corners then land
            // at (0,0), (99.0,-13.9), (0,150) and (99.0,136.1), giving panel bounds of X 0 to 99.0
            // and Y -13.9 to 150.
            Vector rv = new RotateTransform() { Angle = angle_front }.Value.Transform(new Vector(1, 0));
            Vector shadow_anchor = new CompositeTransform() { Rotation = angle_shadow }.Transform(new Vector(0, -1));

            gr_front.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, 0, 1, 0, 0) };
            // The shadow hangs from the card's corner (0, height) and runs along the same x axis
            // as the card's bottom edge.
            gr_behind_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, shadow_anchor.X, shadow_anchor.Y, 0, size.Height) };

            Rect rc = new Rect(new Point(0, 0), size);
            Rect rc2 = new Rect(0, 0, size.Width, shadowHeight);

            // Only the card is measured before oldMinX and oldMaxX are taken. The shadow's
            // overhang then becomes multx, as in the folded builders.
            Rect rbb = gr_front.RenderTransform.TransformBounds(rc);
            double oldMinX = rbb.X, oldMaxX = rbb.Right;
            rbb.Union(gr_behind_back.RenderTransform.TransformBounds(rc2));
            double multx = (side == PreviewSide.Back ? Math.Abs(Math.Max(rbb.Right, oldMaxX) - oldMaxX) : Math.Abs(Math.Min(rbb.X, oldMinX) - oldMinX));
            ret.Width = rbb.Width + multx;
            ret.Height = rbb.Height;

            foreach (UIElement grr in ret.Children)
            {
                Canvas.SetLeft(grr, -rbb.X + (side == PreviewSide.Back ? multx : 0));
                Canvas.SetTop(grr, -rbb.Y);
            }

            return ret;
        }

        /// <summary>
        /// Places two flat cards, each with its own size, optional outline and image, one below the
        /// other on one canvas, with no side-dependent mirroring. The first card's shadow height
        /// and the first bounds come from size1.
        /// </summary>
        public static Canvas GetBlankCards(Size size1, Geometry clip1, Size size2, Geometry clip2, ImageSource frontImage1, ImageSource frontImage2, double angle_front = -8, double angle_shadow = -45, double scaleY_shadow = 0.3)
        {
            Canvas ret = new Canvas();

            double shadowHeight = size1.Height * scaleY_shadow;

            Grid gr_front = new Grid() { Width = size1.Width, Height = size1.Height };
            gr_front.Children.Add(GetShape(size1, clip1 != null ? clip1.CloneCurrentValue() : null, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
            if (frontImage1 != null)
                gr_front.Children.Add(GetShape(size1, clip1 != null ? clip1.CloneCurrentValue() : null, new ImageBrush() { ImageSource = frontImage1 }, 1, s_transparentBrush));
            gr_front.Children.Add(GetShape(size1, clip1 != null ? clip1.CloneCurrentValue() : null, GetAmbientBrush(), 1, s_transparentBrush));


            Shape shp;
            Grid gr_behind_back = new Grid() { Width = size1.Width, Height = shadowHeight };
            shp = GetShape(new Size(size1.Width, shadowHeight), clip1 != null ? clip1.CloneCurrentValue() : null, GetShadowBrush(true), 0, null);
            gr_behind_back.Children.Add(shp);
            shp.RenderTransformOrigin = new Point(0.5, 0.5);
            shp.RenderTransform = new ScaleTransform() { ScaleY = -1 };

            gr_behind_back.Effect = new BlurEffect() { Radius = 5 };

            ret.Children.Add(gr_behind_back);
            ret.Children.Add(gr_front);

            Vector rv = new RotateTransform() { Angle = angle_front }.Value.Transform(new Vector(1, 0));
            Vector shadow_anchor = new CompositeTransform() { Rotation = angle_shadow }.Transform(new Vector(0, -1));

            gr_front.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, 0, 1, 0, 0) };
            gr_behind_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv.X, rv.Y, shadow_anchor.X, shadow_anchor.Y, 0, size1.Height) };

            Rect rc1 = new Rect(new Point(0, 0), size1);
            Rect rc2 = new Rect(0, 0, size1.Width, shadowHeight);

            Rect rbb = gr_front.RenderTransform.TransformBounds(rc1);
            rbb.Union(gr_behind_back.RenderTransform.TransformBounds(rc2));


            //////DBACK

            Vector rv2 = new RotateTransform() { Angle = angle_front }.Value.Transform(new Vector(1, 0));
            // rv2 and shadow_anchor2 come from the same angles as rv and shadow_anchor, so both
            // cards are tilted alike.
            Vector shadow_anchor2 = new CompositeTransform() { Rotation = angle_shadow }.Transform(new Vector(0, -1));

            // The second shadow's height follows size2.
            double shadowHeight2 = size2.Height * scaleY_shadow;

            Grid gr_back = new Grid() { Width = size2.Width, Height = size2.Height };
            gr_back.Children.Add(GetShape(size2, clip2 != null ? clip2.CloneCurrentValue() : null, new SolidColorBrush(Colors.White), 1, GetBorderBrush()));
            if (frontImage2 != null)
                gr_back.Children.Add(GetShape(size2, clip2 != null ? clip2.CloneCurrentValue() : null, new ImageBrush() { ImageSource = frontImage2 }, 1, s_transparentBrush));
            gr_back.Children.Add(GetShape(size2, clip2 != null ? clip2.CloneCurrentValue() : null, GetAmbientBrush(), 1, s_transparentBrush));

            ////SHADOW BACK

            Shape shpb;
            Grid gr_behind_back2 = new Grid() { Width = size2.Width, Height = shadowHeight2 };
            shpb = GetShape(new Size(size2.Width, shadowHeight2), clip2 != null ? clip2.CloneCurrentValue() : null, GetShadowBrush(true), 0, null);
            gr_behind_back2.Children.Add(shpb);
            shpb.RenderTransformOrigin = new Point(0.5, 0.5);
            shpb.RenderTransform = new ScaleTransform() { ScaleY = -1 };

            gr_behind_back2.Effect = new BlurEffect() { Radius = 5 };

            ret.Children.Add(gr_behind_back2);
            ret.Children.Add(gr_back);

            gr_back.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv2.X, rv2.Y, 0, 1, 0, 0) };
            gr_behind_back2.RenderTransform = new MatrixTransform() { Matrix = new Matrix(rv2.X, rv2.Y, shadow_anchor2.X, shadow_anchor2.Y, 0, size2.Height) };

            Rect rc2b1 = new Rect(new Point(0, 0), size2);

            // Only the second card's panel is measured; its shadow strip is not part of rbb_bis.
            Rect rbb_bis = gr_back.RenderTransform.TransformBounds(rc2b1);


            rbb.Union(rbb_bis);

            // Width adds back any part of the union lying left of x = 0. Height adds the second
            // panel's height below the union's height.
            ret.Width = rbb.Width - Math.Min(rbb.X, 0);
            ret.Height = rbb.Height + rbb_bis.Height;


            foreach (UIElement grr in ret.Children)
            {
                // Every child shifts so the union's top-left is at the canvas origin.
                Canvas.SetLeft(grr, -rbb.X);
                Canvas.SetTop(grr, -rbb.Y);
            }

            // The second card and its shadow then move down by the union's height, placing them
            // below the first card and its shadow.
            Canvas.SetTop(gr_behind_back2, Canvas.GetTop(gr_behind_back2) + rbb.Height);
            Canvas.SetTop(gr_back, Canvas.GetTop(gr_back) + rbb.Height);


            return ret;
        }
    }
}
