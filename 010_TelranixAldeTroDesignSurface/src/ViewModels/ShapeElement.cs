using System.Windows;
using System.Windows.Media;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    /// <summary>
    /// The element of a shape node: fill, stroke and the geometry the shape draws, rebuilt when a
    /// property it depends on changes.
    /// </summary>
    public abstract class ShapeElement : Base2DElement
    {
        private Geometry _renderedGeometry;

        protected ShapeElement()
        {
            this.Stretch = Stretch.Fill;
        }

        protected ShapeDocumentNode ShapeDocumentNode
        {
            get { return DocumentNode as ShapeDocumentNode; }
        }

        public virtual Brush Fill
        {
            get { return ShapeDocumentNode.Fill; }
            set
            {
                if (ShapeDocumentNode.Fill != value)
                {
                    ShapeDocumentNode.Fill = value;
                    OnPropertyChanged("Fill");
                }
            }
        }

        public Brush Stroke
        {
            get { return ShapeDocumentNode.Stroke; }
            set
            {
                if (ShapeDocumentNode.Stroke != value)
                {
                    ShapeDocumentNode.Stroke = value;
                    OnPropertyChanged("Stroke");
                }
            }
        }

        public virtual double StrokeThickness
        {
            get { return ShapeDocumentNode.StrokeThickness; }
            set
            {
                if (ShapeDocumentNode.StrokeThickness != value)
                {
                    ShapeDocumentNode.StrokeThickness = value;
                    OnPropertyChanged("StrokeThickness");
                }
            }
        }

        /// <summary>
        /// Gets or sets how the view stretches the geometry.
        /// </summary>
        public Stretch Stretch { get; set; }

        /// <summary>
        /// Gets the margin the view puts around the shape.
        /// </summary>
        public virtual Thickness ComputedMargin
        {
            get { return new Thickness(); }
        }

        /// <summary>
        /// Gets the geometry in element coordinates, after CacheDefiningGeometry.
        /// </summary>
        protected abstract Geometry DefiningGeometry { get; }

        /// <summary>
        /// Builds the geometry that DefiningGeometry returns.
        /// </summary>
        internal virtual void CacheDefiningGeometry()
        {
        }

        /// <summary>
        /// Gets the geometry the shape draws, built on first use after each change.
        /// </summary>
        public Geometry RenderedGeometry
        {
            get
            {
                if (_renderedGeometry == null)
                {
                    CacheDefiningGeometry();
                    _renderedGeometry = DefiningGeometry ?? Geometry.Empty;
                }
                return _renderedGeometry;
            }
        }

        protected void ResetRenderedGeometry()
        {
            _renderedGeometry = null;
            OnPropertyChanged("RenderedGeometry");
        }

        /// <summary>
        /// Gets the thickness of the drawn stroke: zero without a stroke brush.
        /// </summary>
        public double GetStrokeThickness()
        {
            return Stroke == null ? 0 : StrokeThickness;
        }

        protected override void OnPropertyChangedInternal(string propertyName)
        {
            base.OnPropertyChangedInternal(propertyName);
            if (propertyName == "Width" || propertyName == "Height" || propertyName == "StrokeThickness" || propertyName == "Stroke" || propertyName == "DefiningGeometry")
            {
                ResetRenderedGeometry();
            }
        }
    }

    /// <summary>
    /// The element of a node that holds other elements, with a background.
    /// </summary>
    public class ContainerElement : Base2DElement
    {
        protected ContainerDocumentNode ContainerDocumentNode
        {
            get { return DocumentNode as ContainerDocumentNode; }
        }

        public Brush Background
        {
            get { return ContainerDocumentNode.Background; }
            set
            {
                if (ContainerDocumentNode.Background != value)
                {
                    ContainerDocumentNode.Background = value;
                    OnPropertyChanged("Background");
                }
            }
        }
    }
}
