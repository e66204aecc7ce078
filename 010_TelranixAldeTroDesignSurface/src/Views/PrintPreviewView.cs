/*
 * Renders a print preview. The view model's print settings build a fixed document for the front
 * paper side asynchronously, and its pages are stacked top to bottom, 30 units apart, inside a
 * zoomable Artboard. Any PropertyChanged on those settings rebuilds the whole preview. Disposal
 * detaches that handler before it disposes the view model.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Telranix.DesignSurface;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface.ViewModels;

namespace Telranix.AldeTro.DesignSurface.Views
{
    /// <summary>
    /// Shows the sheets as they will be printed with the current print settings, front side
    /// first, in a zoomable Artboard; the preview is rebuilt when a setting changes.
    /// </summary>
    public class PrintPreviewView : SceneView
    {
        internal PrintPreviewView(PrintPreviewViewModel viewModel)
            : base(viewModel)
        {
            Artboard = new Artboard { Padding = new Thickness(30) };
            // The pager's DataContext is this view, so its bindings resolve against this view's
            // members, such as Artboard and Zoom.
            Artboard.NavigationContent = new Telranix.AldeTro.DesignSurface.Controls.PrintPreviewPager { DataContext = this };
            ViewModel.PrintSettings.PropertyChanged += PrintSettings_PropertyChanged;
            // This builds the first preview at once; later builds come only from settings changes.
            UpdatePreview();
        }

        public Artboard Artboard { get; private set; }

        public new PrintPreviewViewModel ViewModel
        {
            get { return base.ViewModel as PrintPreviewViewModel; }
        }

        /// <summary>
        /// The view reports the Artboard's zoom rather than keeping its own.
        /// </summary>
        public override double Zoom
        {
            get { return Artboard.Zoom; }
        }

        private void PrintSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePreview();
        }

        private void UpdatePreview()
        {
            ViewModel.PrintSettings.GetFixedDocumentAsync(PaperSide.Front, (document, error) =>
            {
                StackPanel pages = new StackPanel();
                foreach (PageContent page in document.Pages)
                {
                    // PageNumber is read before the Add, so the pages get 0, 1, 2 and so on in
                    // document order, the paginator's zero-based numbering.
                    pages.Children.Add(new Border { Child = new DocumentPageView { DocumentPaginator = document.DocumentPaginator, PageNumber = pages.Children.Count }, Margin = new Thickness(0, 0, 0, 30) });
                }
                // Each build replaces the previous panel instead of appending to it.
                Artboard.Content = pages;
            }, false);
        }

        protected override void DisposeManagedResources()
        {
            // The handler is detached before Content is cleared, so a later settings change cannot
            // rebuild into a disposed view.
            ViewModel.PrintSettings.PropertyChanged -= PrintSettings_PropertyChanged;
            Artboard.Content = null;
            ViewModel.Dispose();
            base.DisposeManagedResources();
        }
    }
}
