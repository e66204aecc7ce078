/*
 * Runs a mask-editing mode in which a decorator's mask, rather than the whole document, becomes
 * the editing root. Activation needs Decorator to be set. It creates an empty mask if the
 * decorator has none, and it leaves only the decorated element and its logical ancestors
 * hit-testable. Attaching this designer detaches the shared document designer. Detaching restores
 * hit testing, drops a mask that is still empty and reattaches the document designer to the same
 * editor context, so the two designers take turns. A drawing, pointing or undefined tool makes it
 * the context's active designer.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.Controls;
using Telranix.MediaExpert.Editor.Helpers;
using Telranix.MediaExpert.Editor.Properties;
using Telranix.MediaExpert.Editor.PropertySystem;
using Telranix.MediaExpert.Editor.Tools;

namespace Telranix.MediaExpert.Editor
{
    public sealed class MaskDesigner : Designer
    {
        #region Fields

        static MaskDesigner _current;
        DecoratorBase _decorator;

        #endregion
        #region Methods

        /// <summary>
        /// Provides the behavior for the OnActivated method.
        /// </summary>
        /// <param name="previousDesigner"></param>
        protected override void OnActivated(Designer previousDesigner)
        {
            base.OnActivated(previousDesigner);

            var decorator = _decorator;
            // Decorator must be assigned before activation, because the setter refuses a change
            // while the designer is active.
            if (decorator == null)
                throw new InvalidOperationException(String.Format(Resources.InvalidOperation_PropertyIsRequired, "Decorator"));

            if (DocumentDesigner.Current.IsAttached)
                DocumentDesigner.Current.Detach();

            var mask = decorator.Mask;
            if (mask == null)
                decorator.Mask = mask = new Mask();

            decorator.IsEditingMask = true;
            RootElement = mask;

            // First turns hit testing off for every element of the document, then turns it back on
            // only along the chain from the decorated element up through its logical parents. The
            // decorated element stays reachable while unrelated elements ignore the pointer.
            Document.ForEachChildElement(e => e.ContentPresenter.IsHitTestVisible = false);

            for (var o = decorator.DecoratedElement; o != null; o = o.LogicalParent)
            {
                var element = o as ElementBase;
                if (element != null)
                    element.ContentPresenter.IsHitTestVisible = true;
            }
            // With nothing selected, the fill value in the property context is set to black.
            if (SelectedElements.Count == 0)
                PropertyContext.SetValue(CommonProperties.FillProperty, Brushes.Black);
        }

        /// <summary>
        /// Provides the behavior for the OnAttached method.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            var designer = DocumentDesigner.Current;
            if (designer != null)
                designer.Detach();
        }

        /// <summary>
        /// Provides the behavior for the OnDetaching method.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            var decorator = _decorator;
            if (decorator != null)
            {
                var mask = decorator.Mask;
                if (mask != null)
                {
                    // A mask with no children is removed from the decorator rather than left
                    // behind empty.
                    if (mask.Children.Count == 0)
                        decorator.Mask = null;
                }
                decorator.IsEditingMask = false;
            }
            UnselectAll();

            RootElement = null;
            Decorator = null;

            if (Document != null)
                Document.ForEachChildElement(e => e.ContentPresenter.IsHitTestVisible = true);

            // Handing control back to the document designer with the same EditorContext ends the
            // mask mode.
            var designer = DocumentDesigner.Current;
            if (designer != null)
                designer.Attach(EditorContext);
        }

        /// <summary>
        /// Provides the behavior for the OnDocumentChanged method.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnDocumentChanged(Document oldValue, Document newValue)
        {
            base.OnDocumentChanged(oldValue, newValue);
            // Activation turned hit testing off on the old document's elements, so it is restored
            // on oldValue directly before Detach runs.
            if (IsAttached && oldValue != null)
                oldValue.ForEachChildElement(e => e.ContentPresenter.IsHitTestVisible = true);
            Detach();
        }

        /// <summary>
        /// Provides the behavior for the OnToolChanged method.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnToolChanged(Tools.Tool oldValue, Tools.Tool newValue)
        {
            base.OnToolChanged(oldValue, newValue);

            if (newValue == null)
                return;

            switch (newValue.EditMode)
            {
            case EditMode.ElementDrawing:
            case EditMode.ElementPointing:
            case EditMode.Undefined:
                EditorContext.Designer = this;
                break;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default designer of masks.
        /// </summary>
        public static MaskDesigner Current
        {
            get { return _current ?? (_current = Application.Current.FindResource("MaskDesigner") as MaskDesigner); }
        }
        /// <summary>
        /// Gets or sets the decorator whose mask is edited.
        /// </summary>
        public DecoratorBase Decorator
        {
            get { return _decorator; }
            set
            {
                // Reassigning the same decorator is a no-op even while active; only a real change
                // is refused once the designer is active.
                if (_decorator == value)
                    return;

                if (IsActive)
                    throw new InvalidOperationException(Resources.InvalidOperation_DesignerIsActive);

                _decorator = value;
            }
        }
        #endregion
    }
}
