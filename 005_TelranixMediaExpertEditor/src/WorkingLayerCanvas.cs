using System;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// Represents the working layer's drawing canvas.
    /// </summary>
    public sealed class WorkingLayerCanvas : Canvas
    {
        private readonly WorkingLayer _layer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkingLayerCanvas" />
        /// class.
        /// </summary>
        internal WorkingLayerCanvas(WorkingLayer layer)
        {
            // The canvas forwards transform updates to its owning layer, so a canvas always
            // belongs to exactly one layer.
            _layer = layer;
            // Clipping here as well keeps content inside the canvas's own document-space bounds.
            ClipToBounds = true;
        }

        /// <summary>
        /// Adds an element to the layer.
        /// </summary>
        /// <param name="element">
        /// The element to be added.
        /// </param>
        public void Add(ElementBase element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Only the element's Output visual is hosted; the element itself is not a child.
            Children.Add(element.Output);
        }

        /// <summary>
        /// Removes all elements from the layer.
        /// </summary>
        public void Clear()
        {
            Children.Clear();
        }

        /// <summary>
        /// Removes an element from the layer.
        /// </summary>
        /// <param name="element">
        /// The element to be removed.
        /// </param>
        public void Remove(ElementBase element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Removing an element that was never added does nothing.
            Children.Remove(element.Output);
        }
        
        internal void UpdateTransform(Document document)
        {
            _layer.UpdateTransform(document);
        }
    }
}
