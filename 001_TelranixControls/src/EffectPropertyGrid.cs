/*
 * When the base lookup finds no editable properties and exactly one object is selected, this grid
 * supplies editor descriptions by hand for the stock WPF blur and drop-shadow effects. Each entry
 * pairs a PropertyInfo, taken by reflection from the effect type, with a PropertyEditorAttribute.
 * The attribute's caption and category are resource keys resolved through StringTable.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

using System.Reflection;
using System.Windows.Interactivity;

namespace Telranix.Controls
{
    public class EffectPropertyGrid : PropertyGrid
    {
        #region Public Methods

        /// <summary>
        /// Starts from the base result and adds entries only in the fallback case, so the returned
        /// dictionary is the base's own instance.
        /// </summary>
        public override Dictionary<PropertyInfo, PropertyEditorAttribute> GetEditableProperties(List<object> selection, object primarySelection)
        {
            Dictionary<PropertyInfo, PropertyEditorAttribute> properties = base.GetEditableProperties(selection, primarySelection);

            // With several objects selected, or when the base already found properties, the base
            // result is returned untouched.
            if( properties.Count == 0 && selection.Count == 1)
            {
                // A blur exposes only Radius, limited to 0–20 with a length spinner.
                if (primarySelection is BlurEffect)                
                    properties.Add(typeof(BlurEffect).GetProperty("Radius"), new PropertyEditorAttribute() { Caption = "Effect_Blur_Radius", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.DoubleKeyFrameCollectionControl, Minimum = 0, Maximum = 20, SpinnerPreset = SpinnerPreset.Length });
                else if (primarySelection is DropShadowEffect)
                {
                    // Drop shadow limits: BlurRadius 0–20, ShadowDepth 0–300 and Opacity 0–1.
                    // Direction uses an angle spinner with no explicit bounds.
                    properties.Add(typeof(DropShadowEffect).GetProperty("BlurRadius"), new PropertyEditorAttribute() { Caption = "Effect_DropShadow_BlurRadius", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.DoubleKeyFrameCollectionControl, Minimum = 0, Maximum = 20, SpinnerPreset = SpinnerPreset.Length });
                    properties.Add(typeof(DropShadowEffect).GetProperty("ShadowDepth"), new PropertyEditorAttribute() { Caption = "Effect_DropShadow_ShadowDepth", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.DoubleKeyFrameCollectionControl, Minimum = 0, Maximum = 300, SpinnerPreset = SpinnerPreset.Length });
                    properties.Add(typeof(DropShadowEffect).GetProperty("Direction"), new PropertyEditorAttribute() { Caption = "Effect_DropShadow_Direction", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.DoubleKeyFrameCollectionControl, SpinnerPreset = SpinnerPreset.Angle });
                    // Color gets a colour picker instead of the key-frame control used for the
                    // numeric values.
                    properties.Add(typeof(DropShadowEffect).GetProperty("Color"), new PropertyEditorAttribute() { Caption = "Effect_DropShadow_Color", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.ColorPicker});
                    properties.Add(typeof(DropShadowEffect).GetProperty("Opacity"), new PropertyEditorAttribute() { Caption = "Effect_DropShadow_Opacity", Category = "EffectGroup_Basic", ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.DoubleKeyFrameCollectionControl, Minimum = 0, Maximum = 1, SpinnerPreset = SpinnerPreset.Percent });
                }

            }

            // Any other effect type in the fallback case yields the empty dictionary from the
            // base.
            return properties;
        }
        #endregion
    }
}
