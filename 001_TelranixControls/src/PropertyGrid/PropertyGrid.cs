/*
 * Rebuilds a fresh panel of editor rows on every SetSelection call. Properties from
 * GetEditableProperties are sorted by priority and grouped by category, and each group gets a
 * translated header plus one CreateEditor row per property. Each editor reads its starting value
 * from the primary selection only. It keeps the last reported value in a captured local, which
 * becomes the old value of its next change event. Text is parsed with the property type's
 * TypeConverter, scaled for percent editors and clamped to the attribute's limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.Controls
{
    /// <summary>
    /// Shows an editor for each property of the selection that carries a <see cref="PropertyEditorAttribute"/>,
    /// grouped by category, highest priority first. The grid sets no value itself: it reports each edit through
    /// <see cref="PropertyChanged"/> or <see cref="CollectionChanged"/> and its owner applies it.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        /// <summary>
        /// SetSelection stores the caller's list itself, and null becomes an empty list.
        /// </summary>
        private List<object> _selection = new List<object>();

        public event PropertyChangedEventHandler<object> PropertyChanged;
        public event CollectionChangedEventHandler<object> CollectionChanged;
        /// <summary>
        /// Carries the CommandName of the attribute whose TextButton was clicked.
        /// </summary>
        public event EventHandler<ButtonClickedEventArgs> ButtonClicked;

        /// <summary>
        /// The objects last given to <see cref="SetSelection"/>.
        /// </summary>
        public List<object> Selection
        {
            get { return _selection; }
        }

        /// <summary>
        /// Shows the editable properties of the selection; an empty selection empties the grid.
        /// </summary>
        public void SetSelection(List<object> selection, object primarySelection)
        {
            _selection = selection ?? new List<object>();
            StackPanel panel = new StackPanel();
            // An empty selection passes the All check in GetEditableProperties, so whether rows
            // appear depends on primarySelection.
            if (primarySelection != null)
            {
                // OrderByDescending is stable and GroupBy keeps first-appearance order, so
                // categories come in order of their highest-priority property, and rows within a
                // group follow priority.
                var groups = GetEditableProperties(_selection, primarySelection)
                    .OrderByDescending(p => p.Value.Priority)
                    .GroupBy(p => p.Value.Category);
                foreach (var group in groups)
                {
                    // The header is translated with the ResourceSource of the group's first,
                    // highest-priority property.
                    panel.Children.Add(new TextBlock { Text = PropertyEditorAttribute.Translate(group.First().Value.ResourceSource, group.Key), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 6, 0, 2) });
                    foreach (var pair in group)
                        panel.Children.Add(CreateEditor(pair.Key, pair.Value, primarySelection));
                }
            }
            Content = panel;
        }

        /// <summary>
        /// The properties of the primary selection that carry an editor attribute and that every selected object has.
        /// </summary>
        public virtual Dictionary<PropertyInfo, PropertyEditorAttribute> GetEditableProperties(List<object> selection, object primarySelection)
        {
            Dictionary<PropertyInfo, PropertyEditorAttribute> properties = new Dictionary<PropertyInfo, PropertyEditorAttribute>();
            if (primarySelection == null)
                return properties;
            foreach (PropertyInfo property in primarySelection.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyEditorAttribute attribute = (PropertyEditorAttribute)Attribute.GetCustomAttribute(property, typeof(PropertyEditorAttribute));
                // Each selected object is matched by property name only, and a null in the
                // selection drops every property.
                if (attribute != null && selection.All(o => o != null && o.GetType().GetProperty(property.Name) != null))
                    properties[property] = attribute;
            }
            return properties;
        }

        private FrameworkElement CreateEditor(PropertyInfo property, PropertyEditorAttribute attribute, object primarySelection)
        {
            DockPanel row = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
            TextBlock label = new TextBlock { Text = PropertyEditorAttribute.Translate(attribute.ResourceSource, attribute.Caption), Width = 110 };
            DockPanel.SetDock(label, Dock.Left);
            row.Children.Add(label);
            // A write-only property starts with a null value.
            object value = property.CanRead ? property.GetValue(primarySelection, null) : null;

            if (attribute.EditorType == PropertyEditorType.TextButton)
            {
                Button button = new Button { Content = PropertyEditorAttribute.Translate(attribute.ResourceSource, attribute.ButtonName) };
                button.Click += (s, e) => { if (ButtonClicked != null) ButtonClicked(this, new ButtonClickedEventArgs(attribute.CommandName)); };
                DockPanel.SetDock(button, Dock.Right);
                row.Children.Add(button);
            }

            IList list = value as IList;
            if (list != null && !(value is string))
            {
                // A collection lists its items; selecting one and pressing Delete reports its removal.
                ListBox box = new ListBox { ItemsSource = list };
                box.KeyDown += (s, e) =>
                {
                    // Reports the removal with the item as old value and null as new; the list
                    // itself is not changed here.
                    if (e.Key == Key.Delete && box.SelectedIndex >= 0 && CollectionChanged != null)
                        CollectionChanged(this, new CollectionChangedEventArgs<object>(property.Name, box.SelectedIndex, box.SelectedItem, null));
                };
                row.Children.Add(box);
            }
            else if (property.PropertyType == typeof(bool))
            {
                CheckBox check = new CheckBox { IsChecked = (bool?)value, IsEnabled = property.CanWrite };
                // The old value is passed before the assignment runs, so the event gets old then
                // new, and value is updated for the next click.
                check.Click += (s, e) => RaisePropertyChanged(property.Name, value, value = check.IsChecked == true);
                row.Children.Add(check);
            }
            else
            {
                bool percent = IsPercent(attribute);
                TextBox text = new TextBox { Text = FormatValue(value, percent), IsReadOnly = !property.CanWrite };
                Action commit = () =>
                {
                    object newValue;
                    // An event is raised only when the parsed value differs from the last reported
                    // one. The text is always reformatted, so bad input reverts and clamped input
                    // shows the clamped figure.
                    if (TryParseValue(text.Text, property.PropertyType, attribute, percent, out newValue) && !Equals(newValue, value))
                        RaisePropertyChanged(property.Name, value, value = newValue);
                    text.Text = FormatValue(value, percent);
                };
                text.LostFocus += (s, e) => commit();
                text.KeyDown += (s, e) => { if (e.Key == Key.Enter) commit(); };
                row.Children.Add(text);
            }
            return row;
        }

        private void RaisePropertyChanged(string propertyName, object oldValue, object newValue)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs<object>(propertyName, oldValue, newValue));
        }

        private static bool IsPercent(PropertyEditorAttribute attribute)
        {
            return attribute.EditorType == PropertyEditorType.Percent || attribute.EditorType == PropertyEditorType.PercentSpinner
                || attribute.SpinnerPreset == SpinnerPreset.Percent;
        }

        private static string FormatValue(object value, bool percent)
        {
            // A percent editor shows 0.5 as "50 %".
            if (percent && value is double)
                return ((double)value * 100).ToString("0.#", CultureInfo.CurrentCulture) + " %";
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Reads the text as a value of the property's type; percent editors take 50 as 0.5, and numbers are kept
        /// within the attribute's Minimum and Maximum.
        /// </summary>
        private static bool TryParseValue(string text, Type type, PropertyEditorAttribute attribute, bool percent, out object value)
        {
            value = null;
            try
            {
                if (percent)
                    text = text.Replace("%", "").Trim();
                // Any converter failure, such as badly formatted text or a type with no string
                // conversion, makes the parse fail.
                value = TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.CurrentCulture, text);
            }
            catch (Exception)
            {
                return false;
            }
            // Only double and int results are scaled and clamped. For example, with Maximum 1,
            // "150 %" becomes 150, then 1.5, then 1, and shows as "100 %".
            if (value is double || value is int)
            {
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (percent)
                    number /= 100;
                if (!double.IsNaN(attribute.Minimum))
                    number = Math.Max(attribute.Minimum, number);
                if (!double.IsNaN(attribute.Maximum))
                    number = Math.Min(attribute.Maximum, number);
                // The number is converted back to the property's type, so the comparison in commit
                // compares values of the same type.
                value = Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            return true;
        }
    }
}
