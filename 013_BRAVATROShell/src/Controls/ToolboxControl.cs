using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Telranix.MediaExpert.Editor;

namespace BRAVATRO.Shell.Controls
{
    /// <summary>What the user chose when an open toolbox is asked to close.</summary>
    public enum CloseResponse
    {
        Apply,
        Cancel,
        Ignore,
    }

    /// <summary>
    /// An editor toolbox (an effect, a crop...): expanding it opens it as the one current toolbox, after the
    /// previous one was closed; Apply or Cancel closes it again.
    /// </summary>
    public class ToolboxControl : HeaderedContentControl
    {
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ToolboxControl), new UIPropertyMetadata(false, HandleIsExpandedChanged));

        static ToolboxControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolboxControl), new FrameworkPropertyMetadata(typeof(ToolboxControl)));
        }

        public ToolboxControl()
        {
            ApplyCommand = new DelegateCommand<object>(p => { if (Current == this) { OnApplied(); } });
            CancelCommand = new DelegateCommand<object>(p => { if (Current == this) { OnCancelled(); } });
            Unloaded += (s, e) => OnUnload();
        }

        /// <summary>The open toolbox, if any.</summary>
        public static ToolboxControl Current { get; private set; }

        /// <summary>The crop toolbox, which a photo opened for cropping expands.</summary>
        public static ToolboxControl CropToolboxControl { get; set; }

        public ICommand ApplyCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public bool IsExpanded { get { return (bool)GetValue(IsExpandedProperty); } set { SetValue(IsExpandedProperty, value); } }

        /// <summary>Closes the open toolbox: asked first when <paramref name="askUser"/> is set, else cancelled. False when
        /// the user chose to keep it open.</summary>
        public static bool CancelCurrentToolbox(bool askUser)
        {
            var toolbox = Current;
            if (toolbox == null) { return true; }
            switch (askUser ? toolbox.OnCloseRequest() : CloseResponse.Cancel)
            {
                case CloseResponse.Apply:
                    toolbox.ApplyCommand.Execute(null);
                    return true;
                case CloseResponse.Cancel:
                    toolbox.CancelCommand.Execute(null);
                    return true;
                default:
                    return false;
            }
        }

        public void UpdateIsEnabled() { IsEnabled = OnRequestIsEnabled(); }

        protected virtual void OnActivated() { }

        protected virtual void OnApplied() { Close(); }

        protected virtual void OnCancelled() { Close(); }

        protected virtual CloseResponse OnCloseRequest() { return CloseResponse.Cancel; }

        protected virtual bool OnRequestIsEnabled() { return EditorContext.Current.Document != null; }

        protected virtual void OnUnload()
        {
            if (Current == this) { Current = null; }
        }

        private void Close()
        {
            if (Current == this) { Current = null; }
            IsExpanded = false;
        }

        private static void HandleIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var toolbox = (ToolboxControl)d;
            if (!(bool)e.NewValue || Current == toolbox) { return; }
            if (!CancelCurrentToolbox(true))
            {
                toolbox.IsExpanded = false;
                return;
            }

            Current = toolbox;
            toolbox.OnActivated();
        }
    }

    /// <summary>The pane of the decorator (effect) being edited, when one is open outside a toolbox.</summary>
    public class DecoratorPane : ContentControl
    {
        public static DecoratorPane Current { get; protected set; }

        /// <summary>Closes the open decorator pane, cancelling its edit; true when none is left open.</summary>
        public static bool CancelCurrentPane(bool askUser)
        {
            var pane = Current;
            if (pane == null) { return true; }
            Current = null;
            pane.Content = null;
            return true;
        }
    }
}
