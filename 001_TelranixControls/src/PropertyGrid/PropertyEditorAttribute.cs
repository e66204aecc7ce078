using System;
using System.Reflection;
using System.Resources;

namespace Telranix.Controls
{
    /// <summary>
    /// The kind of editor the property grid shows for a property.
    /// </summary>
    public enum PropertyEditorType
    {
        Numeric, GenericNumeric, NumericUpDownTrimmed, Percent, PercentSpinner, DoubleKeyFrameCollectionControl,
        GenericLookup, TextButton, ColorPicker, FontFamily, Effects, RichTextBoxPropertyEditor, VerticalAlignmentComboBox
    }

    /// <summary>
    /// The unit a spinner editor shows its value in.
    /// </summary>
    public enum SpinnerPreset
    {
        None, Length, Angle, Percent
    }

    /// <summary>
    /// Marks a property as editable in the <see cref="PropertyGrid"/>. Caption and Category are keys looked up in
    /// the resources of <see cref="ResourceSource"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute()
        {
            Minimum = double.NaN;
            Maximum = double.NaN;
        }

        public string Caption { get; set; }
        public string Category { get; set; }
        public Type ResourceSource { get; set; }
        public PropertyEditorType EditorType { get; set; }
        public SpinnerPreset SpinnerPreset { get; set; }
        /// <summary>NaN when no lower limit is given.</summary>
        public double Minimum { get; set; }
        /// <summary>NaN when no upper limit is given.</summary>
        public double Maximum { get; set; }
        /// <summary>Higher priorities are shown first.</summary>
        public int Priority { get; set; }
        public bool IsLarge { get; set; }
        /// <summary>Caption key of the button of a TextButton editor.</summary>
        public string ButtonName { get; set; }
        /// <summary>Command raised through <see cref="PropertyGrid.ButtonClicked"/> by a TextButton editor.</summary>
        public string CommandName { get; set; }
        public string IconUriString { get; set; }

        /// <summary>
        /// Looks a key up in the ResourceManager of the resource source; the key itself when none is found.
        /// </summary>
        public static string Translate(Type resourceSource, string key)
        {
            if (resourceSource == null || string.IsNullOrEmpty(key))
                return key;
            PropertyInfo property = resourceSource.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            ResourceManager manager = property == null ? null : property.GetValue(null, null) as ResourceManager;
            return (manager == null ? null : manager.GetString(key)) ?? key;
        }
    }

    /// <summary>
    /// Describes an effect for the effect toolbox: caption and category are resource keys of ResourceSource, the
    /// icons are paths inside the effect's assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EffectAttribute : Attribute
    {
        public string Caption { get; set; }
        public string Category { get; set; }
        public Type ResourceSource { get; set; }
        public string Icon { get; set; }
        public string SmallIcon { get; set; }
    }
}
