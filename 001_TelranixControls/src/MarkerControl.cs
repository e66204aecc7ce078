/*
 * Declares a control whose look comes from a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.Controls
{
    public class MarkerControl : Control
    {
        static MarkerControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MarkerControl), new FrameworkPropertyMetadata(typeof(MarkerControl)));
        }
    }
}
