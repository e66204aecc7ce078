/*
 * Automatically stretches color levels by queuing one AutoColorLevelCommand with its default
 * settings. The effect has no adjustable properties, so each application queues the same step and
 * the outcome depends only on the image content.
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
    /// <summary>
    /// Color Stretch.
    /// </summary>
    [PropertyEditor("EffectEditorWpf.popup.xml", "AutoColorLevel.popup.xml")]
    [PropertyEditorTranslation(typeof(Resources), typeof(PropertyEditorResourcesKeys))]
    [AxDisplayName(Category = "Effect", ResourceKey = "AutoColorLevelDisplayName")]
    [DisplayName("Auto Color Level")]
    public sealed class AutoColorLevel : LeadToolEffect
    {
        public AutoColorLevel()
        {
            DisplayInfo.SetDisplayName(this, Resources.AutoColorLevelDisplayName);
        }
        
        /// <summary>
        /// Nothing is read from the effect's own state here.
        /// </summary>
        protected override void OnApplyEffect(LeadToolImage image)
        {
            AutoColorLevelCommand rgbCommand = new AutoColorLevelCommand();
            image.QueueCommand(rgbCommand);
        }
    }
}
