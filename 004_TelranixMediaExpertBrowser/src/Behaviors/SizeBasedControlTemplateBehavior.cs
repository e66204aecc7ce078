/*
 * Swaps a control's template according to its rendered size. Several instances attached to one
 * control each carry a size range and a ControlTemplate, and each checks the control's RenderSize
 * on every SizeChanged. The private BehaviorProperty, stored on the control, records whose
 * template is applied, so the instances coordinate through it without knowing each other. An
 * instance takes over only when its range fits the current size and the current owner's range no
 * longer does.
 */
namespace Telranix.MediaExpert.Browser.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;

    public class SizeBasedControlTemplateBehavior : Behavior<Control>
    {
        /// <summary>
        /// Registered on this type but set on the associated Control, where it holds the instance
        /// whose Template was last applied.
        /// </summary>
        private static readonly DependencyProperty BehaviorProperty = DependencyProperty.Register("Behavior", typeof(SizeBasedControlTemplateBehavior), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(null));
        /// <summary>
        /// Maximums default to double.MaxValue and minimums to 0, so each dimension is unbounded
        /// until set.
        /// </summary>
        public static readonly DependencyProperty MaximumHeightProperty = DependencyProperty.Register("MaximumHeight", typeof(double), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(double.MaxValue));
        public static readonly DependencyProperty MaximumWidthProperty = DependencyProperty.Register("MaximumWidth", typeof(double), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(double.MaxValue));
        public static readonly DependencyProperty MinimumHeightProperty = DependencyProperty.Register("MinimumHeight", typeof(double), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinimumWidthProperty = DependencyProperty.Register("MinimumWidth", typeof(double), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(System.Windows.Controls.ControlTemplate), typeof(SizeBasedControlTemplateBehavior), new PropertyMetadata(null));

        private void EnsureCorrectlySizedTemplate()
        {
            System.Windows.Controls.ControlTemplate template = this.Template;
            Control associatedObject = base.AssociatedObject;
            // RenderSize comes from the last layout pass. At attach, before any layout, it may be
            // 0x0, which matches any range whose minimums are still 0.
            if ((template != null) && this.IsMatchingSize(associatedObject.RenderSize))
            {
                SizeBasedControlTemplateBehavior behavior = (SizeBasedControlTemplateBehavior)associatedObject.GetValue(BehaviorProperty);
                if (behavior != this)
                {
                    // An owner whose range still fits keeps the template, so with overlapping
                    // ranges the instance that applied first wins. Example: A covers widths 0–300
                    // and B covers 200 and up. Growing to 250 keeps A; at 350, A stops matching
                    // and B applies its template.
                    if ((behavior == null) || !behavior.IsMatchingSize(associatedObject.RenderSize))
                    {
                        associatedObject.Template = template;
                        // Recording the owner after the swap lets the next SizeChanged test the
                        // new owner's range.
                        associatedObject.SetValue(BehaviorProperty, this);
                    }
                }
            }
        }

        private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.EnsureCorrectlySizedTemplate();
        }

        private bool IsMatchingSize(Size size)
        {
            // All four bounds are inclusive, so a width exactly equal to MaximumWidth still
            // matches.
            return ((((size.Height <= this.MaximumHeight) && (size.Height >= this.MinimumHeight)) && (size.Width <= this.MaximumWidth)) && (size.Width >= this.MinimumWidth));
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Control associatedObject = base.AssociatedObject;
            associatedObject.SizeChanged += new SizeChangedEventHandler(this.HandleSizeChanged);
            // Checking once on attach applies a matching template without waiting for the first
            // resize.
            this.EnsureCorrectlySizedTemplate();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            base.AssociatedObject.SizeChanged -= new SizeChangedEventHandler(this.HandleSizeChanged);
            base.ClearValue(BehaviorProperty);
        }

        public double MaximumHeight
        {
            get
            {
                return (double)base.GetValue(MaximumHeightProperty);
            }
            set
            {
                base.SetValue(MaximumHeightProperty, value);
            }
        }

        public double MaximumWidth
        {
            get
            {
                return (double)base.GetValue(MaximumWidthProperty);
            }
            set
            {
                base.SetValue(MaximumWidthProperty, value);
            }
        }

        public double MinimumHeight
        {
            get
            {
                return (double)base.GetValue(MinimumHeightProperty);
            }
            set
            {
                base.SetValue(MinimumHeightProperty, value);
            }
        }

        public double MinimumWidth
        {
            get
            {
                return (double)base.GetValue(MinimumWidthProperty);
            }
            set
            {
                base.SetValue(MinimumWidthProperty, value);
            }
        }

        public System.Windows.Controls.ControlTemplate Template
        {
            get
            {
                return (System.Windows.Controls.ControlTemplate)base.GetValue(TemplateProperty);
            }
            set
            {
                base.SetValue(TemplateProperty, value);
            }
        }
    }
}
