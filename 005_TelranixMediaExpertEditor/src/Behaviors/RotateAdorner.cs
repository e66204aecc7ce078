/*
 * Declares a templated adorner whose only state is the IsAngleSnapping flag, false unless set. The
 * style key override lets a theme style keyed on RotateAdorner supply its template and visuals.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.MediaExpert.Editor.Behaviors
{
    public class RotateAdorner : Adorner
    {
        public bool IsAngleSnapping
        {
            get
            {
                return (bool)GetValue(IsAngleSnappingProperty);
            }
            set
            {
                SetValue(IsAngleSnappingProperty, value);
            }
        }
        
        public static readonly DependencyProperty IsAngleSnappingProperty;

        static RotateAdorner()
        {
            IsAngleSnappingProperty = DependencyProperty.Register("IsAngleSnapping", typeof(bool), typeof(RotateAdorner), new UIPropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RotateAdorner), new FrameworkPropertyMetadata(typeof(RotateAdorner)));
        }
    }
}
