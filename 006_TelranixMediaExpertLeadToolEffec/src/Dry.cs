/*
 * Wraps a Leadtools dry special effect as an editor effect: applying it queues one DryCommand on
 * the image, with its strength taken from the Amplitude dependency property (default 50). The
 * constructor gives the effect a localized display name.
 */
namespace Telranix.MediaExpert.LeadToolEffects
{
    using System.Windows;
    using Telranix.MediaExpert.Editor;
    using Telranix.MediaExpert.Editor.Helpers;
    using Telranix.MediaExpert.Editor.PropertySystem;
    using Telranix.MediaExpert.LeadToolEffects.Properties;
    using Leadtools.ImageProcessing.SpecialEffects;

    public sealed class Dry : LeadToolEffect
    {
        public Dry()
        {
            DisplayInfo.SetDisplayName(this, Resources.DryDisplayName);
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            // Amplitude is a double but Dimension is an int, so the cast truncates: 50.9 becomes
            // 50.
            var cmd = new DryCommand { Dimension = (int)Amplitude };

            image.QueueCommand(cmd);
        }

        [PropertyEntry(DisplayNameKey = "Amplitude", TemplateKey = "1To100IntTemplate")]
        public double Amplitude
        {
            get { return (double)GetValue(AmplitudeProperty); }
            set { SetValue(AmplitudeProperty, value); }
        }

        public static readonly DependencyProperty AmplitudeProperty =
            DependencyProperty.Register("Amplitude", typeof(double), typeof(Dry), new UIPropertyMetadata(50.0));
    }
}
