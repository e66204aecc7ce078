/*
 * Replaces a hyperlink placeholder with a default contact-field string chosen by FieldName. Update
 * reuses or creates the link's single inline and sets its text from GetDefaultValue. When the link
 * sits in a paragraph, it swaps the link for that plain inline, carrying over the link's
 * formatting.
 */
using System.Windows;
using System.Windows.Documents;
using Telranix.Controls;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.Models
{
    public class SenderTextField : TextField
    {
        public override void Update(Hyperlink link)
        {
            if (link.Inlines.Count > 0)
            {
                // Removes inlines from the end until only the first remains; that first inline
                // must be a Run for its text to be set.
                while (link.Inlines.FirstInline != link.Inlines.LastInline)
                {
                    link.Inlines.Remove(link.Inlines.LastInline);
                }
                ((link.Inlines.FirstInline as Run)).Text = GetDefaultValue(FieldName);
            }
            else
            {
                link.Inlines.Add(GetDefaultValue(FieldName));
            }
            // Outside a paragraph the hyperlink is kept with its new text.
            Paragraph paragraph = link.Parent as Paragraph;
            if (paragraph != null)
            {
                // The inline copies the link's brush and font settings so it keeps the link's look
                // once it leaves the link. It is detached from the link before being inserted
                // after it.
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

        private string GetDefaultValue(string fieldName)
        {
            // Fifteen field names map to StringTable defaults. The match is case-sensitive, and
            // any other name, including null, gives an empty string. For example, "Company" maps
            // to the company default but "company" yields "".
            switch (fieldName)
            {
                case "Title": return StringTable.ContactTextField_Default_Title;
                case "FirstName": return StringTable.ContactTextField_Default_FirstName;
                case "MiddleName": return StringTable.ContactTextField_Default_MiddleName;
                case "LastName": return StringTable.ContactTextField_Default_LastName;
                case "Suffix": return StringTable.ContactTextField_Default_Suffix;
                case "JobTitle": return StringTable.ContactTextField_Default_JobTitle;
                case "Company": return StringTable.ContactTextField_Default_Company;
                case "EmailAddress": return StringTable.ContactTextField_Default_EmailAddress;
                case "WebPage": return StringTable.ContactTextField_Default_WebPage;
                case "HomeAddress": return StringTable.ContactTextField_Default_HomeAddress;
                case "HomePostalCode": return StringTable.ContactTextField_Default_HomePostalCode;
                case "HomeCity": return StringTable.ContactTextField_Default_HomeCity;
                case "HomePhone": return StringTable.ContactTextField_Default_HomePhone;
                case "MobilePhone": return StringTable.ContactTextField_Default_MobilePhone;
                case "HomeFax": return StringTable.ContactTextField_Default_HomeFax;
                default: return string.Empty;
            }
        }

        public string FieldName
        {
            get;
            set;
        }

    }
}
