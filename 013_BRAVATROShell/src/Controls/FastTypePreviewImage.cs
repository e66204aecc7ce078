using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Editor;
using System.IO;
using Telranix.MediaExpert.Editor.FileTypes;


namespace BRAVATRO.Shell.Controls
{
    /// <summary>
    /// Image that, while it has no Source, draws the thumbnail registered for the file's extension,
    /// and sizes itself as a square of at most 128 units.
    /// </summary>
    public class FastTypePreviewImage : Image
    {
        public static readonly DependencyProperty ElementInstanceProperty = DependencyProperty.Register("ElementInstance", typeof (ElementInstance), typeof (FastTypePreviewImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty FileTypesServiceProperty = DependencyProperty.Register("FileTypesService", typeof (FileTypesService), typeof (FastTypePreviewImage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (Source == null)
            {
                // Example: an arrange of 300x90 gives a square of min(300, 128, 90) = 90.
                double previewSize = Math.Min(arrangeSize.Width, 128d);
                double minSize = Math.Min(previewSize, arrangeSize.Height);
                double side = Math.Min(previewSize, minSize);
                return new Size(side, side);
            }

            return base.ArrangeOverride(arrangeSize);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (Source == null)
            {
                double previewSize = Math.Min(constraint.Width, 128d);
                double minSize = Math.Min(previewSize, constraint.Height);
                double side = Math.Min(previewSize, minSize);
                return new Size(side, side);
            }

            return base.MeasureOverride(constraint);
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Nothing is drawn at design time, where the services are not available.
            if (Helper.IsInDesignMode)
            {
                return;
            }

            if (Source == null && FileTypesService != null)
            {
                // Note: Some WPF bug: if the image source is null, we need to draw the default image ourself, else the next time the image will
                // have a source, the image will be drawn in the last place the image was located. It seems once we assign a null source, the image does not update
                // itself to claim the layout resv. Let's not assign the image to be null at startup. Let's do some weird stuff to make this work correctly.

                Dictionary<string, FileType> fileTypeStore = FileTypesService.FileTypesDictionary;
                ElementInstance sampleElement = ElementInstance;
                FileType fileType;
                if (fileTypeStore != null && sampleElement != null && !String.IsNullOrEmpty(sampleElement.Filename))
                {
                    // The lookup uses the extension with its leading dot, as Path.GetExtension
                    // returns it, so dictionary keys have to match that form.
                    string extension = Path.GetExtension(sampleElement.Filename);
                    if (fileTypeStore.TryGetValue(extension, out fileType) && fileType.Thumbnail != null)
                    {
                        dc.DrawRectangle(fileType.Thumbnail, null, new Rect(RenderSize));
                    }
                }

                return;
            }

            if (Source == null)
            {
                return;
            }

            base.OnRender(dc);
        }
        public ElementInstance ElementInstance
        {
            get { return (ElementInstance) GetValue(ElementInstanceProperty); }
            set { SetValue(ElementInstanceProperty, value); }
        }

        public FileTypesService FileTypesService
        {
            get { return (FileTypesService) GetValue(FileTypesServiceProperty); }
            set { SetValue(FileTypesServiceProperty, value); }
        }
    }
}
