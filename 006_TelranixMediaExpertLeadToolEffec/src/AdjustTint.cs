/*
 * Applies a tint adjustment set by two angle values that are exposed as editable dependency
 * properties. When the effect is applied, the current angles are truncated to integers and placed
 * in a command. The command is queued through a function so the image can be checked first, and
 * images below a minimum size get fixed angle values instead.
 */
using System.ComponentModel;
using System.Windows;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;
using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.Color;

namespace Telranix.MediaExpert.LeadToolEffects
{
    [PropertyEditor("EffectEditorWpf.popup.xml", "AdjustTint.popup.xml")]
    [PropertyEditorTranslation(typeof(Resources), typeof(PropertyEditorResourcesKeys))]
    [AxDisplayName(Category = "Effect", ResourceKey = "AdjustTintDisplayName")]
    [DisplayName("Adjust Tint")]
    public sealed class AdjustTint : LeadToolEffect
    {
        public AdjustTint()
        {
            DisplayInfo.SetDisplayName(this, Resources.AdjustTintDisplayName);
        }
      
        /// <summary>
        /// Called when the queued step runs, with the raster that step will process. For an image
        /// narrower than 60 or shorter than 20 pixels, for example 50 by 100, both angles are
        /// overwritten with fixed values; otherwise the command passes through unchanged. The same
        /// command instance is mutated and returned.
        /// </summary>
        private static AdjustTintCommand AdjustCommandForImageSize(
                RasterImage image,
                AdjustTintCommand cmd)
        {
            if (image.Width < 60 || image.Height < 20)
            {
                cmd.AngleA = -128;
                cmd.AngleB = -2000;
            }

            return cmd;
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            // The double angles are cast to int, which truncates toward zero, so 12.7 becomes 12
            // and -12.7 becomes -12.
            AdjustTintCommand cmd = new AdjustTintCommand
            {
                AngleA = (int)AngleA,
                AngleB = (int)AngleB
            };
            image.QueueCommand(
              img => AdjustCommandForImageSize(img, cmd)); 
        }


        public static readonly DependencyProperty AngleAProperty =
                DependencyProperty.Register("AngleA", typeof(double),
                        typeof(AdjustTint), new UIPropertyMetadata((double)0));
        [PropertyEntry]
        public double AngleA
        {
            get { return (double)GetValue(AngleAProperty); }
            set { SetValue(AngleAProperty, value); }
        }

        public static readonly DependencyProperty AngleBProperty =
                DependencyProperty.Register("AngleB", typeof(double),
                        typeof(AdjustTint), new UIPropertyMetadata((double)0));
        [PropertyEntry]
        public double AngleB
        {
            get { return (double)GetValue(AngleBProperty);  }
            set { SetValue(AngleBProperty, value );  }
        }
    }
}
