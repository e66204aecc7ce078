/*
 * Smooths jagged edges by copying three editable settings into one anti-aliasing command: the
 * dimension, the filter type and the threshold. The command is queued when the effect is applied.
 * The values are read at that moment, so later property changes reach the image only after the
 * effect is prepared again.
 */
using System.ComponentModel;
using System.Windows;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.LeadToolEffects.Properties;
using Leadtools.ImageProcessing.Effects;

namespace Telranix.MediaExpert.LeadToolEffects
{
    [PropertyEditor("EffectEditorWpf.popup.xml", "AntiAliasing.popup.xml")]
    [PropertyEditorTranslation(typeof(Resources), typeof(PropertyEditorResourcesKeys))]
    [AxDisplayName(Category = "Effect", ResourceKey = "AntiAliasingDisplayName")]
    [DisplayName("AntiAliasing")]
    public sealed class AntiAliasing : LeadToolEffect
    {
        public AntiAliasing()
        {
            DisplayInfo.SetDisplayName(this, Resources.AntiAliasingDisplayName);
        }

        protected override void OnApplyEffect(LeadToolImage image)
        {
            AntiAliasingCommand command = new AntiAliasingCommand
            {
                Dimension = Dimension,
                Filter = Filter,
                Threshold = Threshold
            };
            image.QueueCommand(command);
        }

        /// <summary>
        /// Defaults to 3; no range is enforced here, so any int reaches the command.
        /// </summary>
        public static readonly DependencyProperty DimensionProperty =
                DependencyProperty.Register("Dimension", typeof(int), typeof(AntiAliasing),
                        new UIPropertyMetadata(3));

        /// <summary>
        /// Defaults to the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty FilterProperty =
                DependencyProperty.Register("Filter", typeof(AntiAliasingCommandType), typeof(AntiAliasing),
                        new UIPropertyMetadata(default(AntiAliasingCommandType)));

        /// <summary>
        /// No default value is given, so the int default of 0 applies.
        /// </summary>
        public static readonly DependencyProperty ThresholdProperty =
                DependencyProperty.Register("Threshold", typeof(int), typeof(AntiAliasing),
                        new UIPropertyMetadata());

        [PropertyEntry(DisplayNameKey = "AntiAliasing_DimensionDisplayName", TemplateKey = "AntiAliasing_DimensionPropertyTemplate")]
        public int Dimension
        {
            get { return (int)GetValue(DimensionProperty); }
            set { SetValue(DimensionProperty, value); }
        }

        public AntiAliasingCommandType Filter
        {
            get { return (AntiAliasingCommandType)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public int Threshold
        {
            get { return (int)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }
    }
}
