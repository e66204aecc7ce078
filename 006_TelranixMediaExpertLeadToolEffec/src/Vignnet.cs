/*
 * Applies a vignette centred on the image, edited through four dependency properties: colour
 * (default opaque white), edge sharpness (50), shape (0) and size (75). OnApplyEffect copies them
 * into locals and queues a delegate that, once handed the image, sizes the vignette from its
 * dimensions and returns the configured VignnetCommand. Shape 0 selects an elliptic vignette. Any
 * other value gives a rectangular one whose fading is rescaled by how much room is left to the
 * image edge.
 */
using System;
using System.Windows;
using System.Linq.Expressions;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.SpecialEffects;
using System.Windows.Media;
using Telranix.MediaExpert.LeadToolEffects.Properties;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class Vignnet : LeadToolEffect
    {
        #region Circular Dependency Property
        public static readonly DependencyProperty ColorProperty =
                               DependencyProperty.Register("Color",
                               typeof(Color), typeof(Vignnet), new UIPropertyMetadata(Color.FromRgb(255, 255, 255)));        

        [PropertyEntry(DisplayNameKey = "Color")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty EdgeSharpnessProperty =
                               DependencyProperty.Register("EdgeSharpness",
                               typeof(double), typeof(Vignnet), new UIPropertyMetadata(50.0));        
        
        [PropertyEntry(DisplayNameKey = "EdgeSharpnessDisplayName", TemplateKey = "1To100IntTemplate")]
        public double EdgeSharpness
        {
            get { return (double)GetValue(EdgeSharpnessProperty); }
            set { SetValue(EdgeSharpnessProperty, value); }
        }

        public static readonly DependencyProperty ShapeProperty =
                               DependencyProperty.Register("Shape",
                               typeof(double), typeof(Vignnet), new UIPropertyMetadata(0.0));

        [PropertyEntry(DisplayNameKey = "Shape", TemplateKey = "VignnetShapesTemplate")]
        public double Shape
        {
            get { return (double)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        public static readonly DependencyProperty SizeProperty =
                               DependencyProperty.Register("Size",
                               typeof(double), typeof(Vignnet), new UIPropertyMetadata(75.0));
        
        [PropertyEntry(DisplayNameKey = "Size", TemplateKey = "1To100IntTemplate")]
        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        #endregion

        public Vignnet()
        {
            DisplayInfo.SetDisplayName(this, Resources.VignnetDisplayName);
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            // The properties are read once here, so the queued delegate works from these snapshot
            // values rather than reading the dependency properties when it runs.
            var shape = (int)Shape;                                                   
            var size = (int)Size;            
            var edgeSharpness = (int)EdgeSharpness;            
            var color = Color;
            image.QueueCommand(img =>
                {                           
                    // Size maps each dimension from a quarter to about a half: with Height 800 and
                    // size 75, 200 + 60000/400 = 350; size 100 reaches 400, half the height.
                    int height = img.Height / 4 + size * img.Height / 400;
                    int width = img.Width / 4 + size * img.Width / 400;
                    
                    int fil = edgeSharpness;
                    int fio = edgeSharpness;
                    // For rectangles, sharpness is scaled by the gap between the vignette width
                    // and the image's half-width; with Width 800 and size 75, width is 350, delta
                    // 50, rate ≈ 0.143, so 50 becomes 7.
                    if (shape != 0)
                    {                        
                        int delta = img.Width / 2 - width;                        
                        float rate = delta / (float)width;
                        fil = (int)(fil * rate);
                        fio = (int)(fio * rate);                        
                    }                                        
                    // Both values are clamped to 1 to 100, so a zero rate, or a negative one when
                    // the vignette is wider than half the image, lands on 1.
                    if(fil > 100)fil = 100;
                    if(fil < 1)fil = 1;
                    if(fio > 100)fio = 100;
                    if(fio < 1)fio = 1;

                    // fil and fio always hold the same value, so FadingRate and Fading match;
                    // Color's alpha, red, green and blue go into the RasterColor in that order.
                    VignnetCommand command = new VignnetCommand
                    {
                        Origin = new System.Drawing.Point { X = img.Width / 2, Y = img.Height / 2 },
                        FadingRate = fil,
                        Fading = fio,
                        Height = height,
                        Width = width,
                        VignetteColor = new RasterColor(color.A, color.R, color.G, color.B)
                    };

                    // Brightness, Color and KeepPicture are set for both shapes; only Elliptic
                    // tells them apart.
                    if (shape == 0)
                    {
                        command.Flags = VignnetCommandFlags.Brightness | VignnetCommandFlags.Color | VignnetCommandFlags.Elliptic | VignnetCommandFlags.KeepPicture; //Elliptical
                    }
                    else
                    {
                        command.Flags = VignnetCommandFlags.Brightness | VignnetCommandFlags.Color | VignnetCommandFlags.KeepPicture; //Rectangle
                    }                    
                    return command;
                });
        }        
    }
}
