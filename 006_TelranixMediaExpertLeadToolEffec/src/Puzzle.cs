/*
 * Defines a puzzle image effect whose piece counts and shape are dependency properties exposed
 * through the editor's property system, and which builds a LEADTOOLS PuzzleEffectCommand when
 * applied. OnApplyEffect copies the four properties into truncated integers, then queues a lambda
 * that picks the block counts by shape, clamps them against the target image's size, and returns
 * the configured command. The three count properties default to 100 and Shape defaults to 0.
 */
using System;
using System.Windows;

using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.SpecialEffects;

using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;

namespace Telranix.MediaExpert.LeadToolEffects
{
    /// <summary>
    /// The display name is read from the localized resources, so the label follows the resource
    /// culture in effect when the effect is constructed.
    /// </summary>
    public sealed class Puzzle:LeadToolEffect
    {
        public Puzzle()
        {
            DisplayInfo.SetDisplayName(this, Resources.PuzzleDisplayName);            
        }

        /// <summary>
        /// Each double is cast to int, which truncates toward zero: a PieceHorizontal of 12.9
        /// becomes 12. The lambda captures these locals, so it uses the values as of this call and
        /// never reads the dependency properties itself, even if they change before the command is
        /// built.
        /// </summary>
        protected override void OnApplyEffect(LeadToolImage image)
        {
            var pieceHorizontal = (int) PieceHorizontal;
            var pieceVertical = (int) PieceVertical;
            var piecePerSide = (int) PiecePerSide;
            var shape = (int) Shape;


            // The lambda receives the image the command will run on, so the clamping below uses
            // that image's real width and height.
            image.QueueCommand(img =>
                                   {
                                       int width;
                                       int height;


                                       // Shape 0 uses PiecePerSide on both axes; any other
                                       // truncated value uses the separate horizontal and vertical
                                       // counts.
                                       if (shape == 0)
                                       {
                                           width = piecePerSide;
                                           height = piecePerSide;
                                       }
                                       else
                                       {
                                           width = pieceHorizontal;
                                           height = pieceVertical;
                                       }


                                       // A count larger than the image's pixel height is replaced
                                       // by a fifth of that height, e.g. 400 on a 300-pixel-high
                                       // image gives 60; a count at or below the height passes
                                       // unchanged.
                                       if (height > img.Height)
                                           height = img.Height/5;

                                       // Catches zero or negative input, and images under 5 pixels
                                       // high where Height/5 is 0, so YBlock is at least 1.
                                       if (height < 1)
                                           height = 1;

                                       // Same rule on the horizontal axis: 250 on a 200-pixel-wide
                                       // image gives 40.
                                       if (width > img.Width)
                                           width = img.Width/5;

                                       if (width < 1)
                                           width = 1;


                                       // Rotate and Border are always set and Randomize is always
                                       // 0; only the block counts vary with the properties.
                                       var cmd = new PuzzleEffectCommand
                                                     {
                                                         Flags = PuzzleEffectCommandFlags.Rotate | PuzzleEffectCommandFlags.Border,
                                                         XBlock = width,
                                                         YBlock = height,
                                                         Randomize = 0
                                                     };

                                       return cmd;
                                   });
        }

        // Amounts piece
        public static readonly DependencyProperty PieceHorizontalProperty = DependencyProperty.Register(
            "PieceHorizontal",
            typeof (double),
            typeof (Puzzle),
            new UIPropertyMetadata(100.0));

        /// <summary>
        /// DisplayNameKey names the Resources entry used as this property's label.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "PuzzlePieceHorizontalDisplayName", TemplateKey = "1To200IntTemplate")]
        public double PieceHorizontal
        {
            get { return (double) GetValue(PieceHorizontalProperty); }
            set { SetValue(PieceHorizontalProperty, value); }
        }

        // Pieces per side piece
        public static readonly DependencyProperty PiecePerSideProperty = DependencyProperty.Register(
            "PiecePerSide",
            typeof (double),
            typeof (Puzzle),
            new UIPropertyMetadata(100.0));

        [PropertyEntry(DisplayNameKey = "PuzzlePiecePerSideDisplayName", TemplateKey = "1To200IntTemplate")]
        public double PiecePerSide
        {
            get { return (double) GetValue(PiecePerSideProperty); }
            set { SetValue(PiecePerSideProperty, value); }
        }

        // Pieces Vertical
        public static readonly DependencyProperty PieceVerticalProperty = DependencyProperty.Register(
            "PieceVertical",
            typeof (double),
            typeof (Puzzle),
            new UIPropertyMetadata(100.0));

        [PropertyEntry(DisplayNameKey = "PuzzlePieceVerticalDisplayName", TemplateKey = "1To200IntTemplate")]
        public double PieceVertical
        {
            get { return (double) GetValue(PieceVerticalProperty); }
            set { SetValue(PieceVerticalProperty, value); }
        }

        // Shape Piece
        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register(
            "Shape", 
            typeof(double),
            typeof(Puzzle),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Stored as a double, but only its truncated integer matters: 0 selects equal counts on
        /// both axes in OnApplyEffect.
        /// </summary>
        [PropertyEntry(DisplayNameKey = "Shape", TemplateKey = "ShapesTemplate")]        
        public double Shape
        {
            get { return (double)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }
    }
}
