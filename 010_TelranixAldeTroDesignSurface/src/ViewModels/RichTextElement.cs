/*
 * View model for a rich text element whose content lives as a XAML string in its document node and
 * is shown through a lazily built `RichTextBox`. Text fields are stored as serialized `TextField`
 * XAML in hyperlink `TargetName` values and re-applied with `TextField.Update` when the box is
 * built or when `UpdateField` changes. `IsEditing` switches editing on and off, and turning it off
 * writes the box's document back to `Xaml`. The `IsEditing` and `UpdateField` setters use
 * `_richTextBox` directly, so `RichTextBox` or `RichTextBox2` must be read first.
 */
using Telranix.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.DesignSurface;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class RichTextElement : Base2DElement
    {
        #region Variables
        RichTextBox _richTextBox;
        bool _isEditing;
        /// <summary>
        /// Pending `IsEditing` value held while the box is not yet loaded; `_richTextBox_Loaded`
        /// applies it.
        /// </summary>
        bool _isEditingTemp;
        bool _UpdateField;
        #endregion

        #region Properties
        protected RichTextDocumentNode RichTextDocumentNode
        {
            get { return DocumentNode as RichTextDocumentNode; }
        }

        /// <summary>
        /// The box starts non-focusable and takes its vertical content alignment from the node.
        /// </summary>
        protected RichTextBox CreateRichTextBox()
        {
            return new RichTextBoxEx
            { AcceptsTab = true,
                BorderThickness = new System.Windows.Thickness(0),
                Background = null,
                Padding = new Thickness(0),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Focusable = false,
                VerticalContentAlignment= this.VerticalAlignment};
        }

        public string Xaml
        {
            get { return RichTextDocumentNode.Xaml; }
            // While editing, the box's own document is the live copy and is not replaced; it
            // reaches the node when editing ends. Otherwise an existing box is reparsed from the
            // new XAML and left fully selected.
            set
            {
                if (RichTextDocumentNode.Xaml != value)
                {
                    RichTextDocumentNode.Xaml = value;
                    OnPropertyChanged("Xaml");

                    if (!IsEditing && _richTextBox != null)
                    {

                        _richTextBox.Document = XamlReader.Parse(value) as FlowDocument;

                        _richTextBox.SelectAll();
                    }
                }
            }
        }

        [PropertyEditor(Caption = "Property_Font",
                        ResourceSource = typeof(StringTable),
                        EditorType = PropertyEditorType.FontFamily,
                        Category = "PropertyGroup_Font",
                        IsLarge = true,
                        Priority = 1010)]
        public RichTextBox RichTextBox
        {
            // Created on first read from the node's XAML, then each field hyperlink is refreshed.
            // A hyperlink whose `TargetName` does not parse to a `TextField` is skipped because
            // any exception is ignored.
            get
            {
                if (_richTextBox == null)
                {
                    _richTextBox = CreateRichTextBox();

                    _richTextBox.Document = XamlReader.Parse(Xaml) as FlowDocument;
                    foreach (Hyperlink hl in _richTextBox.GetHyperlinks())
                    {
                        try
                        {
                            TextField field = XamlReader.Parse(hl.TargetName) as TextField;
                            field.Update(hl);
                        }
                        catch(Exception e)
                        { }
                    }

                    // Stores the refreshed document straight into the node, bypassing the `Xaml`
                    // setter, so no change notification is raised here.
                    RichTextDocumentNode.Xaml = XamlWriter.Save(_richTextBox.Document);

                    _richTextBox.SelectAll();
                }

                return _richTextBox;
            }
        }

        [PropertyEditor(Caption = "Property_Paragraph",
                        ResourceSource = typeof(StringTable),
                        EditorType = PropertyEditorType.RichTextBoxPropertyEditor,
                        Category = "PropertyGroup_Paragraph",
                        IsLarge = true,
                        Priority = 1009)]
        public RichTextBox RichTextBox2
        {
            // Shares `_richTextBox` with `RichTextBox`, so whichever is read first builds the box.
            // This path does not write the refreshed XAML back to the node.
            get
            {
                if (_richTextBox == null)
                {
                    _richTextBox = CreateRichTextBox();

                    _richTextBox.Document = XamlReader.Parse(Xaml) as FlowDocument;
                    foreach (Hyperlink hl in _richTextBox.GetHyperlinks())
                    {
                        try
                        {
                            TextField field = XamlReader.Parse(hl.TargetName) as TextField;
                            field.Update(hl);
                        }
                        catch (Exception e)
                        { }
                    }
                 

                    _richTextBox.SelectAll();
                }
                return _richTextBox;
            }
        }

        public Object Content
        {
            // Returns the box until it is loaded. After that it returns the box only when not
            // editing, and null while editing.
            get
            {
                if (!RichTextBox.IsLoaded) return RichTextBox;
                if (!_isEditing) return RichTextBox;
                return null;
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    // Before the box is loaded the change is deferred: the value is kept in
                    // `_isEditingTemp` and reapplied from the `Loaded` handler.
                    if (!_richTextBox.IsLoaded)
                    {
                        _isEditingTemp = value;
                        _richTextBox.Loaded += new RoutedEventHandler(_richTextBox_Loaded);
                        return;
                    }
                    _isEditing = value;

                    _richTextBox.Focusable = _isEditing;
                        

                    if (_richTextBox.IsLoaded)
                    {
                        OnPropertyChanged("Content");
                    }
                    else
                    {
                        _richTextBox.Loaded += new RoutedEventHandler(_richTextBox_Loaded);
                    }
                    OnPropertyChanged("IsEditing");
                    if (!_isEditing)
                    {
                        // Leaving edit mode saves the edited document through the `Xaml` setter.
                        // Since `_isEditing` is already false, the setter also reparses the box
                        // from that XAML.
                        this.Xaml = XamlWriter.Save(_richTextBox.Document);
                    }

                    (_richTextBox as RichTextBoxEx).IsEditing = _isEditing;
                }
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes itself so the deferred value is applied only once, then goes back through
        /// the `IsEditing` setter with the box now loaded.
        /// </summary>
        private void _richTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            RichTextBox obj = (RichTextBox)sender;
            obj.Loaded -= new RoutedEventHandler(_richTextBox_Loaded);
            IsEditing = _isEditingTemp;
        }

        /// <summary>
        /// Appends a new paragraph holding one hyperlink that carries the serialized field in
        /// `TargetName`. Reading `RichTextBox` builds the box if needed, and the result is saved to
        /// `Xaml`.
        /// </summary>
        public void AddTextField(TextField tf)
        {
            var par = new Paragraph();
            Run run = new Run();
            // Copies the default `Foreground` and `TextDecorations` of a fresh `Run`, replacing
            // the hyperlink's own link styling.
            Hyperlink hl = new Hyperlink { Foreground = run.Foreground, TextDecorations = run.TextDecorations };
            var targetName = XamlWriter.Save(tf);
            hl.TargetName = targetName;
            par.Inlines.Add(hl);

            tf.Update(hl);
            RichTextBox.Document.Blocks.Add(par);
            this.Xaml = XamlWriter.Save(_richTextBox.Document);
        }

        public bool UpdateField
        {
            get { return _UpdateField; }
            // Works as a trigger: any change of value, true or false, re-runs `Update` on every
            // field hyperlink in the box.
            set
            {
                if (_UpdateField != value)
                {
                    _UpdateField = value;


                    foreach (Hyperlink hl in _richTextBox.GetHyperlinks())
                    {
                        try
                        {
                            TextField field = XamlReader.Parse(hl.TargetName) as TextField;
                            field.Update(hl);
                        }
                        catch(Exception e)
                        {

                        }
                        
                    }
                }
            }
        }

        [PropertyEditor(ResourceSource = typeof(StringTable), Caption = "Property_Paragraph", EditorType = PropertyEditorType.VerticalAlignmentComboBox, Category = "PropertyGroup_Paragraph", IsLarge = true)]
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return RichTextDocumentNode.VerticalAlignment;
            }
            set
            {
                // Keeps the node and the box in step. Reading `RichTextBox` here creates the box
                // if it does not exist yet.
                if (RichTextDocumentNode.VerticalAlignment != value)
                {
                    RichTextDocumentNode.VerticalAlignment = value;
                    OnPropertyChanged("VerticalAlignment");

                    if (RichTextBox is RichTextBoxEx)
                    {
                        ((RichTextBoxEx)RichTextBox).VerticalContentAlignment = value;
                    }
                }
            }
        }
    }
}
