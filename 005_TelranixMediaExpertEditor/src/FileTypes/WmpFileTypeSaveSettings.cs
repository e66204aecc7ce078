/*
 * Freezable bag of Windows Media Photo encoder options, one dependency property each.
 * WmpFileType.CreateEncoder copies each value onto a WmpBitmapEncoder. No property has a
 * validation or change callback, so any value of the declared type is accepted here, and range
 * limits are only met when the encoder receives it.
 */
using System.Windows;

namespace Telranix.MediaExpert.Editor.FileTypes
{
    public class WmpFileTypeSaveSettings : FileTypeSaveSettings
    {

        #region Dependency Properties

        /// <summary>
        /// Each default's type must exactly match the registered property type, or Register throws.
        /// That is why the defaults here are written as default(byte), (byte)1 and so on, not as
        /// int literals.
        /// </summary>
        public static readonly DependencyProperty AlphaDataDiscardLevelProperty = DependencyProperty.Register("AlphaDataDiscardLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(byte)));
        /// <summary>
        /// Defaults to 1. The (byte) cast is needed because a boxed int 1 would not match the byte
        /// property type.
        /// </summary>
        public static readonly DependencyProperty AlphaQualityLevelProperty = DependencyProperty.Register("AlphaQualityLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata((byte)1));
        /// <summary>
        /// Defaults to true, so a new settings object asks for compressed-domain transcoding unless
        /// it is changed.
        /// </summary>
        public static readonly DependencyProperty CompressedDomainTranscodeProperty = DependencyProperty.Register("CompressedDomainTranscode", typeof(bool), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(true));
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public static readonly DependencyProperty FrequencyOrderProperty = DependencyProperty.Register("FrequencyOrder", typeof(bool), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(true));
        /// <summary>
        /// Defaults to 0 and is stored as a short, matching the encoder property it is copied to.
        /// </summary>
        public static readonly DependencyProperty HorizontalTileSlicesProperty = DependencyProperty.Register("HorizontalTileSlices", typeof(short), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(short)));
        /// <summary>
        /// Defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ImageDataDiscardLevelProperty = DependencyProperty.Register("ImageDataDiscardLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(byte)));
        /// <summary>
        /// The only float option. It defaults to 0.9f, and the f suffix is required because a
        /// double 0.9 would not match the float type at registration.
        /// </summary>
        public static readonly DependencyProperty ImageQualityLevelProperty = DependencyProperty.Register("ImageQualityLevel", typeof(float), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(0.9f));
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty InterleavedAlphaProperty = DependencyProperty.Register("InterleavedAlpha", typeof(bool), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(bool)));
        /// <summary>
        /// Defaults to false, so output is not lossless unless this is switched on.
        /// </summary>
        public static readonly DependencyProperty LosslessProperty = DependencyProperty.Register("Lossless", typeof(bool), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(bool)));
        /// <summary>
        /// Defaults to 1, cast to byte for the type match.
        /// </summary>
        public static readonly DependencyProperty OverlapLevelProperty = DependencyProperty.Register("OverlapLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata((byte)1));
        /// <summary>
        /// Defaults to 1, cast to byte for the type match.
        /// </summary>
        public static readonly DependencyProperty QualityLevelProperty = DependencyProperty.Register("QualityLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata((byte)1));
        /// <summary>
        /// Defaults to 3; this is the only byte option here whose default is neither 0 nor 1.
        /// </summary>
        public static readonly DependencyProperty SubsamplingLevelProperty = DependencyProperty.Register("SubsamplingLevel", typeof(byte), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata((byte)3));
        /// <summary>
        /// Defaults to 0 and is stored as a short, like the horizontal count.
        /// </summary>
        public static readonly DependencyProperty VerticalTileSlicesProperty = DependencyProperty.Register("VerticalTileSlices", typeof(short), typeof(WmpFileTypeSaveSettings), new UIPropertyMetadata(default(short)));

        #endregion

        /// <summary>
        /// This hides the base Clone so that callers get the WMP type back. The cast holds because
        /// CreateInstanceCore creates a WmpFileTypeSaveSettings.
        /// </summary>
        public new WmpFileTypeSaveSettings Clone()
        {
            return (WmpFileTypeSaveSettings)base.Clone();
        }

        /// <summary>
        /// Freezable cloning calls this for the empty copy target. The base copy logic then
        /// transfers all thirteen values set on this object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new WmpFileTypeSaveSettings();
        }

        /// <summary>
        /// Each wrapper below only unboxes GetValue and calls SetValue. Setting a value throws once
        /// the object is frozen, as happens in WmpFileType.OnSaveSettingsChanged.
        /// </summary>
        public byte AlphaDataDiscardLevel
        {
            get { return (byte)GetValue(AlphaDataDiscardLevelProperty); }
            set { SetValue(AlphaDataDiscardLevelProperty, value); }
        }

        public byte AlphaQualityLevel
        {
            get { return (byte)GetValue(AlphaQualityLevelProperty); }
            set { SetValue(AlphaQualityLevelProperty, value); }
        }

        public bool CompressedDomainTranscode
        {
            get { return (bool)GetValue(CompressedDomainTranscodeProperty); }
            set { SetValue(CompressedDomainTranscodeProperty, value); }
        }

        public bool FrequencyOrder
        {
            get { return (bool)GetValue(FrequencyOrderProperty); }
            set { SetValue(FrequencyOrderProperty, value); }
        }

        public short HorizontalTileSlices
        {
            get { return (short)GetValue(HorizontalTileSlicesProperty); }
            set { SetValue(HorizontalTileSlicesProperty, value); }
        }

        public byte ImageDataDiscardLevel
        {
            get { return (byte)GetValue(ImageDataDiscardLevelProperty); }
            set { SetValue(ImageDataDiscardLevelProperty, value); }
        }

        /// <summary>
        /// Unboxed as float; stored values are always float because the property type is enforced
        /// on SetValue.
        /// </summary>
        public float ImageQualityLevel
        {
            get { return (float)GetValue(ImageQualityLevelProperty); }
            set { SetValue(ImageQualityLevelProperty, value); }
        }

        public bool InterleavedAlpha
        {
            get { return (bool)GetValue(InterleavedAlphaProperty); }
            set { SetValue(InterleavedAlphaProperty, value); }
        }

        /// <summary>
        /// Copied to the encoder together with the quality options; this class does not reconcile
        /// it with them.
        /// </summary>
        public bool Lossless
        {
            get { return (bool)GetValue(LosslessProperty); }
            set { SetValue(LosslessProperty, value); }
        }

        public byte OverlapLevel
        {
            get { return (byte)GetValue(OverlapLevelProperty); }
            set { SetValue(OverlapLevelProperty, value); }
        }

        public byte QualityLevel
        {
            get { return (byte)GetValue(QualityLevelProperty); }
            set { SetValue(QualityLevelProperty, value); }
        }

        public byte SubsamplingLevel
        {
            get { return (byte)GetValue(SubsamplingLevelProperty); }
            set { SetValue(SubsamplingLevelProperty, value); }
        }

        public short VerticalTileSlices
        {
            get { return (short)GetValue(VerticalTileSlicesProperty); }
            set { SetValue(VerticalTileSlicesProperty, value); }
        }
    }
}
