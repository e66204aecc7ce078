/*
 * Draws the stamp's display list as one templated ContentPresenter in an adorner layer, shifted to
 * a point near the cursor. The constructor adds the adorner to the layer and Detach removes it.
 * SetPosition stores an offset that GetDesiredTransform appends to the layer's own transform.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Organizing
{
    public class TagStamperAdorner : Adorner
    {
        public static readonly DependencyProperty TagsProperty = DependencyProperty.Register("Tags", typeof(ObservableCollection<string>), typeof(TagStamper), new UIPropertyMetadata());
        public static readonly DependencyProperty TagsCountProperty =
            DependencyProperty.Register("TagsCount", typeof(int), typeof(TagStamperAdorner), new UIPropertyMetadata(0));

        private readonly AdornerLayer _adornerLayer;
        private readonly ContentPresenter _contentPresenter;

        /// <summary>
        /// Offsets applied as a translation after the base transform; they are set only through
        /// SetPosition.
        /// </summary>
        private double _leftOffset;
        private double _topOffset;

        public TagStamperAdorner(UIElement adornedElement, AdornerLayer adornerLayer, ObservableCollection<string> tags, DataTemplate tagStamperTemplate, Point initialPosition) : base(adornedElement)
        {
            Tags = tags;
            // Runs before _adornerLayer is assigned, so this first call only stores the offsets
            // and does not ask the layer to update.
            SetPosition(initialPosition.X, initialPosition.Y);

            _adornerLayer = adornerLayer;
            _contentPresenter = new ContentPresenter { Content = Tags, ContentTemplate = tagStamperTemplate };
            this.Bind(TagsCountProperty, Tags, "Count", BindingMode.OneWay);

            AddVisualChild(_contentPresenter);
            _adornerLayer.Add(this);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        public void Detach()
        {
            _adornerLayer.Remove(this);
        }

        /// <summary>
        /// Adds the stored translation after the layer's own placement, which moves the adorner
        /// relative to the adorned element.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup
            {
                Children = 
                {
                    base.GetDesiredTransform(transform),
                    new TranslateTransform(_leftOffset, _topOffset)
                }
            };
        }

        /// <summary>
        /// There is only one child, so the presenter is returned for any index.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _contentPresenter;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _contentPresenter.Measure(constraint);
            return _contentPresenter.DesiredSize;
        }

        /// <summary>
        /// Places the adorner 1 unit right of and 20 units above the given point; for example,
        /// (100, 50) gives offsets (101, 30). It then refreshes the layer so the new transform
        /// takes effect.
        /// </summary>
        public void SetPosition(double left, double top)
        {
            _leftOffset = left + 1;
            _topOffset = top - 20;

            if (_adornerLayer != null)
                _adornerLayer.Update(AdornedElement);
        }

        protected override int VisualChildrenCount => 1;

        public ObservableCollection<string> Tags
        {
            get { return (ObservableCollection<string>)GetValue(TagsProperty); }
            set { SetValue(TagsProperty, value); }
        }

        public int TagsCount
        {
            get { return (int)GetValue(TagsCountProperty); }
            set { SetValue(TagsCountProperty, value); }
        }
    }
}
