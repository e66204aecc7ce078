/*
 * Document node for a rich-text box whose content is kept as FlowDocument XAML. A static default
 * document, first an empty one built at type load, seeds new nodes in SetDefaults, and
 * UpdateDefaultValues can replace it. ConvertToUIElement builds a non-interactive, borderless box,
 * and ApplyProperties loads the XAML into it. XAML containing hyperlinks is handed to the document
 * loader instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using Telranix.Controls;
using Telranix.Core;
using Telranix.Core.Data;
using Telranix.DesignSurface;
using Telranix.Documents;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.Models
{
    public class RichTextDocumentNode : Base2DDocumentNode
    {
        protected static string DefaultXaml;
        /// <summary>
        /// Selecting all and deleting in a fresh RichTextBox gives an empty document with the
        /// control's default formatting, which becomes the first DefaultXaml.
        /// </summary>
        static RichTextDocumentNode()
        {
            var tmp = new RichTextBox();
            tmp.SelectAll();
            EditingCommands.Delete.Execute(null, tmp);
            DefaultXaml = XamlWriter.Save(tmp.Document);
        }

        public override void UpdateDefaultValues()
        {
            base.UpdateDefaultValues();
            // Keeps this node's document settings but drops its blocks, then stores the result in
            // the static field. Nodes created afterwards start with this formatting and no text.
            FlowDocument document = XamlReader.Parse(Xaml) as FlowDocument;
            document.Blocks.Clear();
            DefaultXaml = XamlWriter.Save(document);
        }

        public string Xaml
        {
            get;
            set;
        }
        public VerticalAlignment VerticalAlignment
        {
            get;
            set;
        }

        protected override void SetDefaults()
        {
            this.Xaml = RichTextDocumentNode.DefaultXaml;
            base.SetDefaults();
        }

        internal override System.Windows.UIElement ApplyProperties(System.Windows.UIElement element)
        {
            RichTextBox textBlock = element as RichTextBox;
            UIElement ret = base.ApplyProperties(element);

            if (textBlock != null)
            {
                textBlock.VerticalContentAlignment = VerticalAlignment;

                if (!string.IsNullOrEmpty(Xaml))
                {
                    // This is a plain substring test on the XAML text. For hyperlink XAML the box
                    // gets this node in its Tag and its document is not set here.
                    if (!Xaml.Contains("Hyperlink"))
                    {
                        textBlock.Document = XamlReader.Parse(Xaml) as FlowDocument;
                        foreach (Block block in textBlock.Document.Blocks)
                        {
                            Paragraph paragraph = block as Paragraph;
                            if (paragraph != null)
                            {
                                // Only top-level paragraphs get zero margins; other block kinds
                                // are left as parsed.
                                paragraph.Margin = new Thickness(0);
                            }
                        }
                    }
                    else
                    {
                        textBlock.Tag = this;
                    }
                }
                
            }

            return ret;
        }

        public override UIElement ConvertToUIElement(IDocumentLoader loader)
        {
            RichTextBoxEx ret = new RichTextBoxEx()
            {
                IsHitTestVisible = false,
                BorderThickness = new Thickness(),
                Background = null,
                Padding = new Thickness(),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Focusable = false
            };
            if (Xaml.Contains("Hyperlink"))
            {
                // Hyperlink content is registered with the loader, together with the raw XAML,
                // before ApplyProperties runs.
                loader.AddTextBox(ret, Xaml);
            }
            return (ApplyProperties(ret));
        }
    }
}
