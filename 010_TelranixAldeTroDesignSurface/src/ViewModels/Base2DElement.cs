/*
 * View model for a two-dimensional scene element whose values live in its Base2DDocumentNode. Most
 * properties read and write that node and raise a change notice only when the value actually
 * differs. The render transform is exposed both as a whole and as single components that edit the
 * node's composite transform in place, all reporting the change as RenderTransform. When the node
 * has effects, every other property change also increments Touch, giving listeners one signal for
 * any change. The geometry helpers build the local bounds, the transform about the origin point,
 * the bounds in the parent, and the chained transform up to the root.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class Base2DElement : SceneElement, ISurfaceElement
    {
        /// <summary>
        /// Change counter behind Touch. It starts at 0 and is raised by OnPropertyChangedInternal.
        /// </summary>
        private int _Touch;

        protected Base2DDocumentNode Base2DDocumentNode
        {
            // Null when DocumentNode is not a Base2DDocumentNode. Most accessors below dereference
            // it without a check.
            get { return DocumentNode as Base2DDocumentNode; }
        }

        [PropertyEditor(Category = "PropertyGroup_Basic", Caption = "Property_Effects", EditorType = PropertyEditorType.Effects, ResourceSource = typeof(StringTable))]
        public EffectCollection Effects
        {
            // Returned straight from the node. Its Count decides whether property changes bump
            // Touch.
            get { return Base2DDocumentNode.Effects; }
        }

        [PropertyEditor(Caption = "Property_Opacity", Maximum = 1d, Category = "PropertyGroup_Basic", Priority = 900, ResourceSource = typeof(StringTable), EditorType = PropertyEditorType.Percent)]
        public double Opacity
        {
            get { return Base2DDocumentNode.Opacity; }
            set
            {
                // Like the other node-backed setters, it writes and notifies only when the value
                // differs, so assigning the same value raises nothing.
                if (Base2DDocumentNode.Opacity != value)
                {
                    Base2DDocumentNode.Opacity = value;
                    OnPropertyChanged("Opacity");
                }
            }
        }

        public virtual string Caption
        {
            get { return Base2DDocumentNode.Caption; }
            set
            {
                if (Base2DDocumentNode.Caption != value)
                {
                    Base2DDocumentNode.Caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        /// <summary>
        /// The path the element draws, for elements that have one (IPathElement); null otherwise.
        /// </summary>
        public virtual PathGeometry PathGeometry
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Half the drawn stroke, the margin a path keeps inside the element's frame.
        /// </summary>
        public virtual double HalfStrokeThickness
        {
            get { return 0; }
        }

        public double BlurRadius
        {
            get { return Base2DDocumentNode.BlurRadius; }
            set
            {
                if (Base2DDocumentNode.BlurRadius != value)
                {
                    Base2DDocumentNode.BlurRadius = value;
                    OnPropertyChanged("BlurRadius");
                }
            }
        }

        public double Width
        {
            get { return Base2DDocumentNode.Width; }
            set
            {
                if (Base2DDocumentNode.Width != value)
                {
                    Base2DDocumentNode.Width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        public int Touch
        {
            get { return _Touch; }
            set
            {
                if (_Touch != value)
                {
                    // The old value is captured before assignment so OnTouchChanged receives both
                    // the old and new value.
                    int old = _Touch;
                    _Touch = value;
                    OnTouchChanged(old, value);
                }
            }
        }

        protected virtual void OnTouchChanged(int oldValue, int newValue)
        {
            OnPropertyChanged("Touch");
        }

        protected override void OnPropertyChangedInternal(string propertyName)
        {
            // Do not update a property that changed due to the touch property change
            if ((Base2DDocumentNode != null) && (Effects.Count > 0))
                if (propertyName != "Touch")
                    Touch++;
            // Any Touch bump happens before this base call, so Touch's own change is signalled
            // first. For example, with one effect, setting Width moves Touch from 0 to 1 before
            // Width is handled. With no node or no effects, Touch stays unchanged.
            base.OnPropertyChangedInternal(propertyName);
        }

        public double Height
        {
            get { return Base2DDocumentNode.Height; }
            set
            {
                if (Base2DDocumentNode.Height != value)
                {
                    Base2DDocumentNode.Height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        public Point RenderTransformOrigin
        {
            get { return Base2DDocumentNode.RenderTransformOrigin; }
            set
            {
                if (Base2DDocumentNode.RenderTransformOrigin != value)
                {
                    Base2DDocumentNode.RenderTransformOrigin = value;
                    OnPropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public Transform RenderTransform
        {
            // The getter returns the node's transform group. The setter takes the value as a
            // TransformGroup, wraps it in a new CompositeTransform, and notifies even when nothing
            // changed.
            get { return Base2DDocumentNode.RenderTransform.TransformGroup; }
            set
            {
                Base2DDocumentNode.RenderTransform = new CompositeTransform(value as TransformGroup);
                OnPropertyChanged("RenderTransform");
            }
        }

        public double RenderTransformOriginX
        {
            get
            {
                return Base2DDocumentNode.RenderTransformOrigin.X;
            }
            set
            {
                if (Base2DDocumentNode.RenderTransformOrigin.X != value)
                {
                    // Only X is replaced and the current Y is kept. The change is reported under
                    // RenderTransformOrigin, not under this property's own name.
                    Base2DDocumentNode.RenderTransformOrigin = new Point(value, Base2DDocumentNode.RenderTransformOrigin.Y);
                    OnPropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public double RenderTransformOriginY
        {
            get
            {
                return Base2DDocumentNode.RenderTransformOrigin.Y;
            }
            set
            {
                if (Base2DDocumentNode.RenderTransformOrigin.Y != value)
                {
                    // Mirrors RenderTransformOriginX: keeps X, replaces Y, and reports
                    // RenderTransformOrigin.
                    Base2DDocumentNode.RenderTransformOrigin = new Point(Base2DDocumentNode.RenderTransformOrigin.X, value);
                    OnPropertyChanged("RenderTransformOrigin");
                }
            }
        }

        public double TranslateX
        {
            get { return Base2DDocumentNode.RenderTransform.TranslateX; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.TranslateX != value)
                {
                    // Edits the composite in place. Like the scale, skew and rotation setters
                    // below, it reports RenderTransform, so listeners of that name see every
                    // component edit.
                    Base2DDocumentNode.RenderTransform.TranslateX = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double TranslateY
        {
            get { return Base2DDocumentNode.RenderTransform.TranslateY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.TranslateY != value)
                {
                    Base2DDocumentNode.RenderTransform.TranslateY = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double ScaleX
        {
            get { return Base2DDocumentNode.RenderTransform.ScaleX; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.ScaleX != value)
                {
                    Base2DDocumentNode.RenderTransform.ScaleX = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double ScaleY
        {
            get { return Base2DDocumentNode.RenderTransform.ScaleY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.ScaleY != value)
                {
                    Base2DDocumentNode.RenderTransform.ScaleY = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double SkewX
        {
            get { return Base2DDocumentNode.RenderTransform.SkewX; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.SkewX != value)
                {
                    Base2DDocumentNode.RenderTransform.SkewX = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double SkewY
        {
            get { return Base2DDocumentNode.RenderTransform.SkewY; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.SkewY != value)
                {
                    Base2DDocumentNode.RenderTransform.SkewY = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public double Rotation
        {
            get { return Base2DDocumentNode.RenderTransform.Rotation; }
            set
            {
                if (Base2DDocumentNode.RenderTransform.Rotation != value)
                {
                    Base2DDocumentNode.RenderTransform.Rotation = value;
                    OnPropertyChanged("RenderTransform");
                }
            }
        }

        public Rect GetBounds()
        {
            // The local frame always starts at (0,0). GetBoundsInParent and GetTransformToRoot
            // place the element only through render transforms.
            return new Rect(0, 0, Width, Height);
        }

        public Matrix GetEffectiveRenderTransform()
        {
            // Moves the origin point to (0,0), applies the render transform, then moves back, so
            // the transform acts about that point. For example, with the point at (50,25), a 90°
            // rotation leaves (50,25) where it is.
            Matrix transform = RenderTransform.Value;
            Point center = GetRenderTransformOriginInElementCoordinates();
            transform.TranslatePrepend(-center.X, -center.Y);
            transform.Translate(center.X, center.Y);
            return transform;
        }

        public Point GetRenderTransformOriginInElementCoordinates()
        {
            // RenderTransformOrigin is resolved against the local bounds by the Center extension
            // on Rect.
            return GetBounds().Center(RenderTransformOrigin);
        }

        public Rect GetBoundsInParent()
        {
            Rect result = GetBounds();
            MatrixTransform transform = new MatrixTransform(GetEffectiveRenderTransform());
            // Returns the axis-aligned box around the transformed frame. For example, a 100 x 50
            // frame rotated 90° about (50,25) gives a 50 x 100 box at (25,-25).
            return transform.TransformBounds(result);
        }

        public Matrix GetTransformToRoot()
        {
            Matrix result = GetEffectiveRenderTransform();
            Base2DElement parentNode = ParentNode as Base2DElement;
            // The chain stops at the first ancestor that is not a Base2DElement. The local
            // transform is the left operand, so it is applied before each parent's.
            if (parentNode != null)
                result *= parentNode.GetTransformToRoot();
            return result;
        }
    }
}
