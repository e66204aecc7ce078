using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.MediaExpert.Editor.PropertySystem;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// How a selection shape is shown: its input (the shape) drawn half transparent, so the
    /// picture stays visible under the selected area. FeatherLevel softens its edge in the mask.
    /// </summary>
    public sealed class Selection : DependencyObject
    {
        public static readonly DependencyProperty FeatherLevelProperty = CommonProperties.FeatherLevelProperty.AddOwner(typeof(Selection), new PropertyMetadata(0d));

        private readonly Border _output = new Border { Opacity = 0.4, IsHitTestVisible = true };

        public double FeatherLevel
        {
            get { return (double)GetValue(FeatherLevelProperty); }
            set { SetValue(FeatherLevelProperty, value); }
        }

        public FrameworkElement Input
        {
            get { return (FrameworkElement)_output.Child; }
            set { _output.Child = value; }
        }

        public FrameworkElement Output
        {
            get { return _output; }
        }

        public ElementBase DecoratedElement { get; set; }
    }
}
