using System;

namespace Telranix.MediaExpert.Editor
{
    /// <summary>
    /// The state of the document's effect rendering: whether effects wait to be rendered, and the
    /// decorator being rendered with its progress.
    /// </summary>
    public sealed class RenderingInfo
    {
        private bool _isDocumentDirty;

        public event EventHandler IsDocumentDirtyChanged;

        public bool IsDocumentDirty
        {
            get { return _isDocumentDirty; }
            set
            {
                if (_isDocumentDirty == value)
                    return;
                _isDocumentDirty = value;
                var handler = IsDocumentDirtyChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public bool IsEffectDirty { get; set; }

        public bool IsCancelling { get; set; }

        public DecoratorBase Decorator { get; private set; }

        public double Progress { get; private set; }

        /// <summary>
        /// Reports the decorator a render is working on and how far it is (0 to 1).
        /// </summary>
        public static void SetDecorator(RenderContext context, DecoratorBase decorator, double progress)
        {
            if (context == null || context.IsDisposed)
                return;
            var info = context.RenderingInfo;
            info.Decorator = decorator;
            info.Progress = progress;
        }
    }
}
