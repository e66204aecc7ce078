/*
 * A content control that serves as a modal overlay. It has a LayerOpacity dependency property
 * defaulting to 0.2, and a click on it returns keyboard focus to the dialog it hosts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BRAVATRO.Shell
{
    public class ModalLayer : ContentControl
    {
        public static readonly DependencyProperty LayerOpacityProperty;

        public IModalDialog CurrentDialog { get; set; }
        static ModalLayer()
        {
            LayerOpacityProperty = DependencyProperty.Register("LayerOpacity", typeof(double), typeof(ModalLayer), new UIPropertyMetadata(0.2));

            // Makes the control use a theme style keyed by ModalLayer instead of ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModalLayer), new FrameworkPropertyMetadata(typeof(ModalLayer)));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // A click on the overlay refocuses CurrentDialog if it is a UIElement; otherwise the
            // click does nothing more.
            if (CurrentDialog != null)
            {
                // the current dialog

                if (CurrentDialog is UIElement)
                {
                    (CurrentDialog as UIElement).Focus();
                }
            }
        }


        
        public double LayerOpacity
        {
            get { return (double) GetValue(LayerOpacityProperty); }
            set { SetValue(LayerOpacityProperty, value); }
        }
    }
}
