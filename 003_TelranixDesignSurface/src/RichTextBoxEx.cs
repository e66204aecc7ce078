using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// The rich text box of text elements: it knows whether it is being edited, and whether its
    /// "empty text" hint is to be shown (not editing and no text).
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        public bool IsEditing { get; set; }

        public bool IsInfoVisible
        {
            get
            {
                TextRange range = new TextRange(this.Document.ContentStart, this.Document.ContentEnd);
                return !this.IsEditing && range.Text.Trim().Length == 0;
            }
        }
    }

    public static class RichTextBoxExtensions
    {
        /// <summary>
        /// Gets the hyperlinks of the document, in document order, as a list that stays valid
        /// while the caller replaces them.
        /// </summary>
        public static List<Hyperlink> GetHyperlinks(this RichTextBox richTextBox)
        {
            return GetDescendants(richTextBox.Document).OfType<Hyperlink>().ToList();
        }

        private static IEnumerable<DependencyObject> GetDescendants(DependencyObject parent)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                DependencyObject element = child as DependencyObject;
                if (element != null)
                {
                    yield return element;
                    foreach (DependencyObject descendant in GetDescendants(element))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
