/*
 * Holds the JPEG 2000 save options as freezable dependency properties that Jp2FileType copies into
 * the Leadtools codec options. By default the image is compressed to a ratio of 25, without tiling
 * (512 by 512 tiles are set but unused), with five decomposition levels and
 * layer-resolution-component-position order. Some values only matter in combination:
 * CompressionRatio is read only in Ratio mode, TargetFileSize only in TargetSize mode, and the
 * tile sizes only when TilesEnabled is true.
 */
namespace Telranix.MediaExpert.LeadToolEffects.FileTypes
{
    using System.Windows;
    using Telranix.MediaExpert.Editor.FileTypes;
    using System.Windows.Controls;

    public class Jp2FileTypeSaveSettings : FileTypeSaveSettings
    {
        /// <summary>
        /// Selects which of the ratio, target-size or lossless branches Jp2FileType runs. It is
        /// also written to the codec as its compression control.
        /// </summary>
        public static readonly DependencyProperty CompressionTypeProperty =
            DependencyProperty.Register("CompressionType", typeof(Leadtools.Codecs.CodecsJpeg2000CompressionControl), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(Leadtools.Codecs.CodecsJpeg2000CompressionControl.Ratio));

        /// <summary>
        /// Read only when CompressionType is Ratio. The default of 25 is passed to the codec
        /// unchanged.
        /// </summary>
        public static readonly DependencyProperty CompressionRatioProperty =
            DependencyProperty.Register("CompressionRatio", typeof(float), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(25f));

        /// <summary>
        /// Read only when CompressionType is TargetSize. The default is 10240.
        /// </summary>
        public static readonly DependencyProperty TargetFileSizeProperty =
            DependencyProperty.Register("TargetFileSize", typeof(int), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(10240));

        /// <summary>
        /// Gates TileWidth and TileHeight: while this is false, Jp2FileType writes neither of them.
        /// </summary>
        public static readonly DependencyProperty TilesEnabledProperty =
            DependencyProperty.Register("TilesEnabled", typeof(bool), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Passed as the reference tile width only while TilesEnabled is true.
        /// </summary>
        public static readonly DependencyProperty TileWidthProperty =
            DependencyProperty.Register("TileWidth", typeof(int), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(512));

        /// <summary>
        /// Passed as the reference tile height only while TilesEnabled is true.
        /// </summary>
        public static readonly DependencyProperty TileHeightProperty =
            DependencyProperty.Register("TileHeight", typeof(int), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(512));

        /// <summary>
        /// Copied to the codec on every save, whatever the compression mode.
        /// </summary>
        public static readonly DependencyProperty DecompositionLevelsProperty =
            DependencyProperty.Register("DecompositionLevels", typeof(int), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(5));

        /// <summary>
        /// Copied to the codec on every save. The default is layer, resolution, component, position
        /// order.
        /// </summary>
        public static readonly DependencyProperty ProgressingOrderProperty =
            DependencyProperty.Register("ProgressingOrder", typeof(Leadtools.Codecs.CodecsJpeg2000ProgressionsOrder), typeof(Jp2FileTypeSaveSettings),
                                        new UIPropertyMetadata(Leadtools.Codecs.CodecsJpeg2000ProgressionsOrder.LayerResolutionComponentPosition));

        /// <summary>
        /// Hides the base Clone to return this type. The cast holds because CreateInstanceCore
        /// builds a Jp2FileTypeSaveSettings.
        /// </summary>
        public new Jp2FileTypeSaveSettings Clone()
        {
            return (Jp2FileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning creates its copy through this method before copying property values,
        /// so without this override a clone would not be this class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Jp2FileTypeSaveSettings();
        }

        public Leadtools.Codecs.CodecsJpeg2000CompressionControl CompressionType
        {
            get { return (Leadtools.Codecs.CodecsJpeg2000CompressionControl)GetValue(CompressionTypeProperty); }
            set { SetValue(CompressionTypeProperty, value); }
        }

        public float CompressionRatio
        {
            get { return (float)GetValue(CompressionRatioProperty); }
            set { SetValue(CompressionRatioProperty, value); }
        }

        public int TargetFileSize
        {
            get { return (int)GetValue(TargetFileSizeProperty); }
            set { SetValue(TargetFileSizeProperty, value); }
        }

        public bool TilesEnabled
        {
            get { return (bool)GetValue(TilesEnabledProperty); }
            set { SetValue(TilesEnabledProperty, value); }
        }

        public int TileWidth
        {
            get { return (int)GetValue(TileWidthProperty); }
            set { SetValue(TileWidthProperty, value); }
        }

        public int TileHeight
        {
            get { return (int)GetValue(TileHeightProperty); }
            set { SetValue(TileHeightProperty, value); }
        }

        public int DecompositionLevels
        {
            get { return (int)GetValue(DecompositionLevelsProperty); }
            set { SetValue(DecompositionLevelsProperty, value); }
        }

        public Leadtools.Codecs.CodecsJpeg2000ProgressionsOrder ProgressingOrder
        {
            get { return (Leadtools.Codecs.CodecsJpeg2000ProgressionsOrder)GetValue(ProgressingOrderProperty); }
            set { SetValue(ProgressingOrderProperty, value); }
        }
    }
}
