using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telranix.DesignSurface
{
    /// <summary>
    /// Reads the XAML drawings that other programs put on the clipboard ("cfXaml").
    /// </summary>
    public static class CfXamlHelper
    {
        /// <summary>
        /// Loads the drawing into a canvas. With flatten, the children of nested canvases are
        /// lifted into the returned canvas (moved by their canvas' offset), so every shape is a
        /// direct child.
        /// </summary>
        public static Canvas Load(Stream stream, bool flatten)
        {
            object content = XamlReader.Load(stream);
            Canvas canvas = content as Canvas;
            if (canvas == null)
            {
                canvas = new Canvas();
                if (content is UIElement)
                {
                    canvas.Children.Add((UIElement)content);
                }
            }
            if (flatten)
            {
                Flatten(canvas);
            }
            return canvas;
        }

        private static void Flatten(Canvas canvas)
        {
            List<UIElement> children = canvas.Children.Cast<UIElement>().ToList();
            canvas.Children.Clear();
            foreach (UIElement child in children)
            {
                Canvas nested = child as Canvas;
                if (nested == null)
                {
                    canvas.Children.Add(child);
                    continue;
                }
                Flatten(nested);
                double left = Value(Canvas.GetLeft(nested)), top = Value(Canvas.GetTop(nested));
                foreach (UIElement inner in nested.Children.Cast<UIElement>().ToList())
                {
                    nested.Children.Remove(inner);
                    Canvas.SetLeft(inner, Value(Canvas.GetLeft(inner)) + left);
                    Canvas.SetTop(inner, Value(Canvas.GetTop(inner)) + top);
                    canvas.Children.Add(inner);
                }
            }
        }

        private static double Value(double length)
        {
            return double.IsNaN(length) ? 0 : length;
        }
    }
}
