using System;
using System.Collections.Generic;
using System.Windows;

namespace BRAVATRO.Shell
{
    /// <summary>A pane shown over the main window in its ModalLayer until it raises Closed.</summary>
    public interface IModalDialog
    {
        event EventHandler Closed;
    }

    /// <summary>Shows an <see cref="IModalDialog"/> in the main window's ModalLayer; a dialog opened over another
    /// one hands the layer back to it when it closes.</summary>
    public static class ModalDialog
    {
        private static readonly Stack<IModalDialog> Dialogs = new Stack<IModalDialog>();

        /// <param name="dialog">The pane shown.</param>
        /// <param name="isDimmed">Whether the window behind is dimmed.</param>
        /// <param name="isAnimated">Whether the pane fades in.</param>
        public static void ShowModal(IModalDialog dialog, bool isDimmed = true, bool isAnimated = true)
        {
            var window = Application.Current.MainWindow;
            var layer = window == null ? null : window.FindName("ModalLayer") as ModalLayer;
            if (layer == null || dialog == null) { return; }
            EventHandler closed = null;
            closed = delegate {
                dialog.Closed -= closed;
                if (Dialogs.Count > 0 && Dialogs.Peek() == dialog) { Dialogs.Pop(); }
                Show(layer, Dialogs.Count > 0 ? Dialogs.Peek() : null, layer.LayerOpacity);
            };
            dialog.Closed += closed;
            Dialogs.Push(dialog);
            Show(layer, dialog, isDimmed ? 0.2 : 0);
            var element = dialog as UIElement;
            if (isAnimated && element != null)
            {
                element.BeginAnimation(UIElement.OpacityProperty, new System.Windows.Media.Animation.DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.2)));
            }
        }

        private static void Show(ModalLayer layer, IModalDialog dialog, double opacity)
        {
            layer.CurrentDialog = dialog;
            layer.Content = dialog;
            layer.LayerOpacity = opacity;
            layer.Visibility = dialog == null ? Visibility.Collapsed : Visibility.Visible;
            var element = dialog as UIElement;
            if (element != null) { element.Focus(); }
        }
    }
}
