using System;
using System.Windows.Input;

namespace Telranix.MediaExpert.Editor.Tools
{
    /// <summary>
    /// A mouse event of the artboard handed to the current tool.
    /// </summary>
    public sealed class ReviewToolMouseEventArgs : EventArgs
    {
        public ReviewToolMouseEventArgs(MouseEventArgs mouseArgs, bool hasCapturedMouse)
        {
            MouseArgs = mouseArgs;
            HasCapturedMouse = hasCapturedMouse;
        }

        public MouseEventArgs MouseArgs { get; private set; }

        public bool HasCapturedMouse { get; private set; }

        public bool HasLeftButtonPressed
        {
            get { return MouseArgs.LeftButton == MouseButtonState.Pressed; }
        }
    }
}
