/*
 * Fills a hyperlink placeholder with the title or content of a text item fetched through a shared
 * FileManager, then replaces the hyperlink with that plain text. The first Update starts an
 * asynchronous fetch and returns. Its callback caches the result and calls Update again, which
 * then renders.
 */
using System.Windows;
using System.Windows.Documents;
using Telranix.Controls;
using Telranix.Core;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.Models
{
    public class DbTextField : TextField
    {
        private string _title;
        private string _content;
        /// <summary>
        /// Static, so one FileManager serves every instance and must be set before any field's
        /// first Update.
        /// </summary>
        public static FileManager FileManager
        {
            get;
            set;
        }
        public string Path
        {
            get;
            set;
        }
        public bool IsTitle
        {
            get;
            set;
        }
        public override void Update(Hyperlink link)
        {
            if (_content == null)
            {
                FileManager.GetFileAsync<FSText>(Path, r =>
                    {
                        if (r.Error == null)
                        {
                            _title = r.Result.Title;
                            // Null or empty content is normalised to an empty string. This makes
                            // _content non-null, so the recursive Update renders the text instead
                            // of fetching again.
                            if (!string.IsNullOrEmpty(r.Result.Content))
                            {
                                _content = r.Result.Content;
                            }
                            else
                            {
                                _content = string.Empty;
                            }
                            Update(link);
                        }
                        else
                        {
                            // On failure the placeholder text is cached, so the repeated call
                            // renders it rather than fetching again.
                            _content = "Error!";
                            Update(link);
                        }
                    });
                return;
            }
            if (link.Inlines.Count > 0)
            {
                // Removes inlines from the end until only the first remains; that first inline
                // must be a Run for its text to be set.
                while (link.Inlines.FirstInline != link.Inlines.LastInline)
                {
                    link.Inlines.Remove(link.Inlines.LastInline);
                }
                ((link.Inlines.FirstInline as Run)).Text = IsTitle ? _title : _content;
            }
            else
            {
                link.Inlines.Add(IsTitle ? _title : _content);
            }
            // Outside a paragraph the hyperlink stays and only its text changes. Inside one, the
            // inline takes the link's formatting, is detached from the link and inserted after it,
            // and the link is removed, leaving plain text.
            Paragraph paragraph = link.Parent as Paragraph;
            if (paragraph != null)
            {
                Inline link2 = link.Inlines.FirstInline;
                link2.Foreground = link.Foreground;
                link2.FontFamily = link.FontFamily;
                link2.FontSize = link.FontSize;
                link2.FontWeight = link.FontWeight;
                link2.FontStyle = link.FontStyle;
                link2.TextDecorations = link.TextDecorations;
                link.Inlines.Remove(link2);
                paragraph.Inlines.InsertAfter(link, link2);
                paragraph.Inlines.Remove(link);
                link.TargetName = "";
            }
        }
    }
}
