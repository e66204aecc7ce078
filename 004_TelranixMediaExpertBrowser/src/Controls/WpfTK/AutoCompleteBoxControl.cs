/*
 * Provides a TextBox-based AutoCompleteBox that appends the rest of the first ItemsSource entry
 * whose text starts with the typed text, plus routed event argument types for populating and for
 * cancellable property changes. OnTextChanged filters out edits that should not complete, picks a
 * match through IsMatch, writes the completed text and selects the appended part.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Browser.Controls.WpfTK
{
    /// <summary>
    /// A text box that, with IsTextCompletionEnabled, completes the typed text with the first item
    /// of ItemsSource that the FilterMode accepts; the completed part stays selected so further
    /// typing replaces it.
    /// </summary>
    public class AutoCompleteBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        /// <summary>
        /// True while OnTextChanged sets Text itself; that assignment raises OnTextChanged again,
        /// and the flag stops the nested call from completing a second time.
        /// </summary>
        private bool _isCompleting;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public AutoCompleteFilterMode FilterMode { get; set; }

        public bool IsTextCompletionEnabled { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (_isCompleting || !IsTextCompletionEnabled || ItemsSource == null) return;
            // Completing only when text was added at the end, so deleting is not undone.
            var change = e.Changes.FirstOrDefault();
            var text = Text;
            // No completion happens when the change list is empty, when nothing was added, when
            // the caret is not at the end, or when the box is empty.
            if (change == null || change.AddedLength == 0 || CaretIndex != text.Length || text.Length == 0) return;
            // Null entries are skipped, and a candidate must be strictly longer than the text, so
            // an exact match adds nothing.
            var match = ItemsSource.Cast<object>().Select(i => i == null ? null : i.ToString())
                .FirstOrDefault(s => s != null && s.Length > text.Length && IsMatch(text, s));
            if (match == null) return;
            _isCompleting = true;
            try
            {
                // The user's typed prefix is kept and only the remainder is appended. For example,
                // "ph" with the entry "Photos" in the default mode gives "photos", and Select(2,
                // 4) highlights "otos".
                Text = text + match.Substring(text.Length);
                Select(text.Length, match.Length - text.Length);
            }
            finally
            {
                _isCompleting = false;
            }
        }

        private bool IsMatch(string search, string item)
        {
            // Both case-sensitive modes compare ordinally, StartsWithOrdinal ignores case
            // ordinally, and every other FilterMode value uses a culture-aware comparison that
            // ignores case.
            switch (FilterMode)
            {
                case AutoCompleteFilterMode.StartsWithOrdinal:
                    return item.StartsWith(search, StringComparison.OrdinalIgnoreCase);
                case AutoCompleteFilterMode.StartsWithCaseSensitive:
                case AutoCompleteFilterMode.StartsWithOrdinalCaseSensitive:
                    return item.StartsWith(search, StringComparison.Ordinal);
                default:
                    return item.StartsWith(search, StringComparison.CurrentCultureIgnoreCase);
            }
        }
    }

    public class PopulatedEventArgs : RoutedEventArgs
    {
        public PopulatedEventArgs(IEnumerable data)
        {
            Data = data;
        }

        public IEnumerable Data { get; private set; }
    }

    public class PopulatingEventArgs : RoutedEventArgs
    {
        public PopulatingEventArgs(string parameter)
        {
            Parameter = parameter;
        }

        public bool Cancel { get; set; }

        public string Parameter { get; private set; }
    }

    public class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangingEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public bool Cancel { get; set; }

        public T NewValue { get; private set; }

        public T OldValue { get; private set; }
    }
}
