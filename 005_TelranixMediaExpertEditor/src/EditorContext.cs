/*
 * Holds the editor state as dependency properties on one instance, created when Current is first
 * read. Setting Document unloads the old document, loads the new one and moves the change handlers
 * to it. It then recomputes the element that effects apply to and raises DocumentChanged. Setting
 * Designer deactivates the old designer before activating the new one. Setting Tool moves the
 * Selector.IsSelected flag from the old tool to the new one and raises ToolChanged. The three
 * scale properties only carry defaults; no callbacks react to them here.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The editor's current state: the open document, the active designer and tool, and the zoom
    /// the artboard shows.
    /// </summary>
    public sealed class EditorContext : DependencyObject
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(Document), typeof(EditorContext), new UIPropertyMetadata(HandleDocumentChanged));

        public static readonly DependencyProperty DesignerProperty = DependencyProperty.Register("Designer", typeof(Designer), typeof(EditorContext), new UIPropertyMetadata(HandleDesignerChanged));

        public static readonly DependencyProperty ToolProperty = DependencyProperty.Register("Tool", typeof(Tool), typeof(EditorContext), new UIPropertyMetadata(HandleToolChanged));

        /// <summary>
        /// IsScaleToFit starts true. ScaleFactor and ScaleCenter, both doubles, start at 1.0.
        /// </summary>
        public static readonly DependencyProperty IsScaleToFitProperty = DependencyProperty.Register("IsScaleToFit", typeof(bool), typeof(EditorContext), new UIPropertyMetadata(true));

        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register("ScaleFactor", typeof(double), typeof(EditorContext), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty ScaleCenterProperty = DependencyProperty.Register("ScaleCenter", typeof(double), typeof(EditorContext), new UIPropertyMetadata(1.0));

        /// <summary>
        /// Backing field for Current, filled the first time Current is read.
        /// </summary>
        private static EditorContext _current;
        private readonly RenderingInfo _renderingInfo = new RenderingInfo();

        public event ValueChangedEventHandler<Document> DocumentChanged;

        public event ValueChangedEventHandler<Tool> ToolChanged;

        public static EditorContext Current
        {
            // The first read creates the instance and later reads return it. As a
            // DependencyObject, it belongs to the thread that first reads it.
            get { return _current ?? (_current = new EditorContext()); }
        }

        public Document Document
        {
            get { return (Document)GetValue(DocumentProperty); }
            // WPF runs HandleDocumentChanged only when the value actually changes. Setting the
            // same document again neither reloads it nor raises DocumentChanged.
            set { SetValue(DocumentProperty, value); }
        }

        /// <summary>
        /// The active designer; setting it activates the new one.
        /// </summary>
        public Designer Designer
        {
            get { return (Designer)GetValue(DesignerProperty); }
            set { SetValue(DesignerProperty, value); }
        }

        public Tool Tool
        {
            get { return (Tool)GetValue(ToolProperty); }
            set { SetValue(ToolProperty, value); }
        }

        /// <summary>
        /// The editor control showing this context; it sets itself here when created.
        /// </summary>
        public Controls.Editor Editor { get; set; }

        public RenderingInfo RenderingInfo
        {
            get { return _renderingInfo; }
        }

        public bool IsScaleToFit
        {
            get { return (bool)GetValue(IsScaleToFitProperty); }
            set { SetValue(IsScaleToFitProperty, value); }
        }

        public double ScaleFactor
        {
            get { return (double)GetValue(ScaleFactorProperty); }
            set { SetValue(ScaleFactorProperty, value); }
        }

        public double ScaleCenter
        {
            get { return (double)GetValue(ScaleCenterProperty); }
            set { SetValue(ScaleCenterProperty, value); }
        }

        /// <summary>
        /// The elements selected in the active designer.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<ElementBase> SelectedElements
        {
            // With no designer, this returns a new empty read-only list, so callers get an empty
            // collection rather than null.
            get { return Designer == null ? new List<ElementBase>().AsReadOnly() : Designer.SelectedElements; }
        }

        private static void HandleDocumentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var context = (EditorContext)o;
            var oldDocument = (Document)e.OldValue;
            var newDocument = (Document)e.NewValue;
            // Unload runs and the handlers are detached first, so the outgoing document stops
            // driving UpdateEditedElement.
            if (oldDocument != null)
            {
                oldDocument.Unload();
                oldDocument.PropertyChanged -= context.HandleDocumentPropertyChanged;
                oldDocument.CollectionChanged -= context.HandleDocumentCollectionChanged;
            }
            if (newDocument != null)
            {
                // Load runs before the handlers are attached, so changes raised while loading are
                // not handled one by one. The single UpdateEditedElement call after the swap
                // covers them.
                newDocument.Load();
                newDocument.PropertyChanged += context.HandleDocumentPropertyChanged;
                newDocument.CollectionChanged += context.HandleDocumentCollectionChanged;
            }
            // Runs after both documents are handled. When the document is set to null,
            // DecoratorContext.Current.EditedElement becomes null.
            context.UpdateEditedElement();
            var handler = context.DocumentChanged;
            if (handler != null)
                handler(context, new ValueChangedEventArgs<Document>((Document)e.OldValue, (Document)e.NewValue));
        }

        private void HandleDocumentPropertyChanged(DocumentItem source, DocumentPropertyChangedEventArgs e)
        {
            // Of the document's property changes, only selection changes can move the element that
            // effects apply to. Any other property change is ignored here.
            if (e.Property == DocumentItem.IsSelectedProperty)
                UpdateEditedElement();
        }

        private void HandleDocumentCollectionChanged(DocumentItem source, DocumentCollectionChangedEventArgs e)
        {
            // Adding, removing or reordering items can change which element is the effect target,
            // so it is recomputed on every collection change.
            UpdateEditedElement();
        }

        /// <summary>
        /// The element that effects apply to follows the document and its selection.
        /// </summary>
        private void UpdateEditedElement()
        {
            // The target comes from DocumentHelper.GetEffectInsertElement for the current
            // document, or is null when no document is open.
            DecoratorContext.Current.EditedElement = Document == null ? null : Helpers.DocumentHelper.GetEffectInsertElement(Document);
        }

        private static void HandleDesignerChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var oldDesigner = (Designer)e.OldValue;
            var newDesigner = (Designer)e.NewValue;
            // Deactivation comes first. The new designer is then activated with the previous one
            // as its argument, which is null on the first assignment.
            if (oldDesigner != null)
                oldDesigner.Deactivate();
            if (newDesigner != null)
                newDesigner.Activate(oldDesigner);
        }

        private static void HandleToolChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The cast is safe because this callback is registered only for
            // EditorContext.ToolProperty.
            var context = (EditorContext)o;
            // The current tool is the selected one (the manipulation behaviors read the pointer tool's).
            if (e.OldValue != null)
                System.Windows.Controls.Primitives.Selector.SetIsSelected((Tool)e.OldValue, false);
            // Setting a tool to null clears the old tool's flag and selects nothing. ToolChanged
            // is still raised with a null new value.
            if (e.NewValue != null)
                System.Windows.Controls.Primitives.Selector.SetIsSelected((Tool)e.NewValue, true);
            var handler = context.ToolChanged;
            if (handler != null)
                handler(context, new ValueChangedEventArgs<Tool>((Tool)e.OldValue, (Tool)e.NewValue));
        }
    }
}
