/*
 * Exposes a Threshold dependency property (default 127, edited as an integer from 0 to 255) and,
 * when applied, queues a single LEADTOOLS SolarizeCommand built from it.
 */
using System.Windows;
using System.Linq.Expressions;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Leadtools;
using Leadtools.ImageProcessing;
using Leadtools.ImageProcessing.Color;
using Telranix.MediaExpert.LeadToolEffects.Properties;

namespace Telranix.MediaExpert.LeadToolEffects
{
    public sealed class Solarize : LeadToolEffect
    {
        #region Circular Dependency Property
        public static readonly DependencyProperty ThresholdProperty =
                               DependencyProperty.Register("Threshold",
                               typeof(double), typeof(Solarize), new UIPropertyMetadata(127.0));        
        
        [PropertyEntry(DisplayNameKey = "Threshold", TemplateKey = "0To255IntTemplate")]
        public double Threshold
        {
            get { return (double)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }
        #endregion

        public Solarize()
        {
            DisplayInfo.SetDisplayName(this, Resources.SolarizeDisplayName);
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {            
            // The value passed is inverted and truncated: Threshold 127 gives 128, 0 gives 255,
            // and 200.9 gives (int)54.1 = 54.
            SolarizeCommand command = new SolarizeCommand
            {
                Threshold = (int)(255 - Threshold),
            };
            
            image.QueueCommand(command);
        }        
    }
}
