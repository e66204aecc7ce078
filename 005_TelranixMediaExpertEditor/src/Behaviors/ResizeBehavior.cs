/*
 * Behavior that shows a ResizeAdorner for a document element and forwards its drag start, move and
 * end as events.
 */
using System;
using System.Windows;

namespace Telranix.MediaExpert.Editor.Behaviors
{
    public sealed class ResizeBehavior : AdornedBehavior<FrameworkElement, ResizeAdorner>
    {
        public override void HideAdorner()
        {
            base.HideAdorner();
            _child = null;
        }

        /// <summary>
        /// The adorner keeps a reference back to this behavior so it can raise the three events
        /// below.
        /// </summary>
        protected override ResizeAdorner OnRequestAdorner()
        {
            // initialize adorner
            return new ResizeAdorner
                   {
                       AssociatedObject = AssociatedObject,
                       Behavior = this
                   };
        }

        internal void RaiseResizeCompleted()
        {
            if (ResizeCompleted != null)
                ResizeCompleted(this, EventArgs.Empty);
        }

        internal void RaiseResizeStarted()
        {
            if (ResizeStarted != null)
                ResizeStarted(this, EventArgs.Empty);
        }

        internal void RaiseResizing()
        {
            if (Resizing != null)
                Resizing(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing when disabled, when there is no associated object, or while an adorner is
        /// already shown, so repeated calls add it only once. The adorner goes into the adorner
        /// list of the resolved Element's Child, not of the associated object. The method returns
        /// silently if no Element is found.
        /// </summary>
        public override void ShowAdorner()
        {
            if (!IsEnabled || AssociatedObject == null || Adorner != null)
            {
                return;
            }

            var element = Telranix.MediaExpert.Editor.Helpers.DocumentHelper.GetElementFromVisual(AssociatedObject) as Element;
            if (element == null)
                return;

            _child = element.Child;

            Adorner = OnRequestAdorner();
            var adorners = Telranix.MediaExpert.Editor.Adorner.GetAdorners(_child);
            adorners.Add(Adorner);
        }

        private FrameworkElement _child;

        public event EventHandler ResizeCompleted;
        public event EventHandler ResizeStarted;
        public event EventHandler Resizing;
    }
}
