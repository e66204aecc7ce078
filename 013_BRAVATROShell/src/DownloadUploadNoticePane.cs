using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRAVATRO.Shell
{
    /// <summary>Shows a message and the progress of downloads (Progress of TotalProgress) over the main window;
    /// its Cancel button raises <see cref="Cancelled"/>, and the command that opened it closes it.</summary>
    public class DownloadUploadNoticePane : UserControl, IModalDialog
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(DownloadUploadNoticePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(double), typeof(DownloadUploadNoticePane), new UIPropertyMetadata(0d));

        public static readonly DependencyProperty TotalProgressProperty =
            DependencyProperty.Register("TotalProgress", typeof(double), typeof(DownloadUploadNoticePane), new UIPropertyMetadata(1d));

        public DownloadUploadNoticePane()
        {
            var message = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap };
            // Bound with this pane as Source, so the bindings need no DataContext.
            message.SetBinding(TextBlock.TextProperty, new Binding("Message") { Source = this });
            var bar = new ProgressBar { Height = 16, Width = 300 };
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, new Binding("Progress") { Source = this });
            bar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, new Binding("TotalProgress") { Source = this });
            var cancel = new Button { Content = Properties.Resources.Cancel, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0), MinWidth = 75 };
            // The handler is read once, so a listener removed during the click cannot cause a null
            // call.
            cancel.Click += (s, e) => { var h = Cancelled; if (h != null) { h(this, EventArgs.Empty); } };
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(message);
            panel.Children.Add(bar);
            panel.Children.Add(cancel);
            Content = new Border { Child = panel, Background = System.Windows.Media.Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        }

        public event EventHandler Cancelled;

        public event EventHandler Closed;

        public string Message { get { return (string)GetValue(MessageProperty); } set { SetValue(MessageProperty, value); } }

        public double Progress { get { return (double)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, value); } }

        public double TotalProgress { get { return (double)GetValue(TotalProgressProperty); } set { SetValue(TotalProgressProperty, value); } }

        /// <summary>
        /// Close only raises Closed. Whoever shows the pane takes it away.
        /// </summary>
        public void Close()
        {
            var handler = Closed;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }
    }
}
