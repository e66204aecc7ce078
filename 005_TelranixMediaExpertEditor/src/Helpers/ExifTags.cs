// ReSharper disable InconsistentNaming
namespace Telranix.MediaExpert.Editor.Helpers
{
    /// <summary>
    /// More available <see cref="System.Windows.Media.Imaging.BitmapMetadata"/> formats
    /// </summary>
    public static class ExifTags
    {
        /// <summary>
        /// Width of the image
        /// </summary>
        public static readonly string ImageWidth = "/app1/ifd/{ushort=256}";

        /// <summary>
        /// Length of the image
        /// </summary>
        public static readonly string ImageLength = "/app1/ifd/{ushort=257}";

        /// <summary>
        /// Bits per sample
        /// </summary>
        public static readonly string BitsPerSample = "/app1/ifd/{ushort=258}";

        /// <summary>
        /// Compression value
        /// </summary>
        public static readonly string Compression = "/app1/ifd/{ushort=259}";

        /// <summary>
        /// Photometric Interpretation
        /// </summary>
        public static readonly string PhotometricInterpretation = "/app1/ifd/{ushort=262}";

        /// <summary>
        /// Orientation
        /// </summary>
        public static readonly string Orientation = "/app1/ifd/{ushort=274}";

        /// <summary>
        /// Samples per pixel
        /// </summary>
        public static readonly string SamplesPerPixel = "/app1/ifd/{ushort=277}";

        /// <summary>
        /// Planar Configuration
        /// </summary>
        public static readonly string PlanarConfiguration = "/app1/ifd/{ushort=284}";

        /// <summary>
        /// YCbCr Subsampling
        /// </summary>
        public static readonly string YCbCrSubSampling = "/app1/ifd/{ushort=530}";

        /// <summary>
        /// YCbCr Positioning
        /// </summary>
        public static readonly string YCbCrPositioning = "/app1/ifd/{ushort=531}";

        /// <summary>
        /// X Resolution
        /// </summary>
        public static readonly string XResolution = "/app1/ifd/{ushort=282}";

        /// <summary>
        /// Y Resolution
        /// </summary>
        public static readonly string YResolution = "/app1/ifd/{ushort=283}";

        /// <summary>
        /// Resolution Unit
        /// </summary>
        public static readonly string ResolutionUnit = "/app1/ifd/{ushort=296}";

        /// <summary>
        /// Strip Offsets
        /// </summary>
        public static readonly string StripOffsets = "/app1/ifd/{ushort=273}";

        /// <summary>
        /// Rows per strip
        /// </summary>
        public static readonly string RowsPerStrip = "/app1/ifd/{ushort=278}";

        /// <summary>
        /// Strip byte counts
        /// </summary>
        public static readonly string StripByteCounts = "/app1/ifd/{ushort=279}";

        /// <summary>
        /// JPEG Interchange Format
        /// </summary>
        public static readonly string JpegInterchangeFormat = "/app1/ifd/{ushort=513}";

        /// <summary>
        /// JPEG Interchange Format Length
        /// </summary>
        public static readonly string JpegInterchangeFormatLength = "/app1/ifd/{ushort=514}";

        /// <summary>
        /// Transfer function
        /// </summary>
        public static readonly string TransferFunction = "/app1/ifd/{ushort=301}";

        /// <summary>
        /// White Point
        /// </summary>
        public static readonly string WhitePoint = "/app1/ifd/{ushort=318}";

        /// <summary>
        /// Primary chromaticities
        /// </summary>
        public static readonly string PrimaryChromaticities = "/app1/ifd/{ushort=319}";

        /// <summary>
        /// YCbCr Coefficients
        /// </summary>
        public static readonly string YCbCrCoefficients = "/app1/ifd/{ushort=529}";

        /// <summary>
        /// Reference Black/White
        /// </summary>
        public static readonly string ReferenceBlackWhite = "/app1/ifd/{ushort=532}";

        /// <summary>
        /// Date and time of the image
        /// </summary>
        public static readonly string DateTime = "/app1/ifd/{ushort=306}";

        /// <summary>
        /// Description of the image
        /// </summary>
        public static readonly string ImageDescription = "/app1/ifd/{ushort=270}";

        /// <summary>
        /// Make or Manufacturer
        /// </summary>
        public static readonly string Make = "/app1/ifd/{ushort=271}";

        /// <summary>
        /// Model
        /// </summary>
        public static readonly string Model = "/app1/ifd/{ushort=272}";

        /// <summary>
        /// Software used to produce the image
        /// </summary>
        public static readonly string Software = "/app1/ifd/{ushort=305}";

        /// <summary>
        /// Artist of the image
        /// </summary>
        public static readonly string Artist = "/app1/ifd/{ushort=315}";

        /// <summary>
        /// Copyright of the image
        /// </summary>
        public static readonly string Copyright = "/app1/ifd/{ushort=33432}";

        /// <summary>
        /// True date and time of the image
        /// </summary>
        public static readonly string DateTimeOriginal = "/app1/ifd/exif/{ushort=36867}";

        /// <summary>
        /// Digitized date and time of the image
        /// </summary>
        public static readonly string DateTimeDigitized = "/app1/ifd/exif/{ushort=36868}";

        /// <summary>
        /// SubSecond Time
        /// </summary>
        public static readonly string SubSecTime = "/app1/ifd/exif/{ushort=37520}";

        /// <summary>
        /// SubSecond Time Original
        /// </summary>
        public static readonly string SubSecTimeOriginal = "/app1/ifd/exif/{ushort=37521}";

        /// <summary>
        /// SubSecond Time Digitized
        /// </summary>
        public static readonly string SubSecTimeDigitized = "/app1/ifd/exif/{ushort=37522}";

        /// <summary>
        /// GPS version Id
        /// </summary>
        public static readonly string GpsVersionId = "/app1/ifd/gps/subifd:{ulong=0}";

        /// <summary>
        /// Latitude reference
        /// </summary>
        public static readonly string GpsLatitudeRef = "/app1/ifd/gps/subifd:{ulong=1}";

        /// <summary>
        /// Latitude coordinates 
        /// </summary>
        public static readonly string GpsLatitude = "/app1/ifd/gps/subifd:{ulong=2}";

        /// <summary>
        /// Longitude Reference
        /// </summary>
        public static readonly string GpsLongitudeRef = "/app1/ifd/gps/subifd:{ulong=3}";

        /// <summary>
        /// Longitude coordinates
        /// </summary>
        public static readonly string GpsLongitude = "/app1/ifd/gps/subifd:{ulong=4}";

        /// <summary>
        /// Altitude reference
        /// </summary>
        public static readonly string GpsAltitudeRef = "/app1/ifd/gps/subifd:{ulong=5}";

        /// <summary>
        /// Altitude
        /// </summary>
        public static readonly string GpsAltitude = "/app1/ifd/gps/subifd:{ulong=6}";

        /// <summary>
        /// GPS time stamp
        /// </summary>
        public static readonly string GpsTimeStamp = "/app1/ifd/gps/subifd:{ulong=7}";

        /// <summary>
        /// Satellites used in the photo
        /// </summary>
        public static readonly string GpsSatellites = "/app1/ifd/gps/subifd:{ulong=8}";

        /// <summary>
        /// Status at time of the photo
        /// </summary>
        public static readonly string GpsStatus = "/app1/ifd/gps/subifd:{ulong=9}";

        /// <summary>
        /// Measure Mode
        /// </summary>
        public static readonly string GpsMeasureMode = "/app1/ifd/gps/subifd:{ulong=10}";

        /// <summary>
        /// Degree of Precision
        /// </summary>
        public static readonly string Gpsdop = "/app1/ifd/gps/subifd:{ulong=11}";

        /// <summary>
        /// Speed units
        /// </summary>
        public static readonly string GpsSpeedRef = "/app1/ifd/gps/subifd:{ulong=12}";

        /// <summary>
        /// Speed of the picture of gps device when taking the picture
        /// </summary>
        public static readonly string GpsSpeed = "/app1/ifd/gps/subifd:{ulong=13}";

        /// <summary>
        /// Track units
        /// </summary>
        public static readonly string GpsTrackRef = "/app1/ifd/gps/subifd:{ulong=14}";

        /// <summary>
        /// Track angle
        /// </summary>
        public static readonly string GpsTrack = "/app1/ifd/gps/subifd:{ulong=15}";

        /// <summary>
        /// Direction unit
        /// </summary>
        public static readonly string GpsImgDirectionRef = "/app1/ifd/gps/subifd:{ulong=16}";

        /// <summary>
        /// Direction angle
        /// </summary>
        public static readonly string GpsImgDirection = "/app1/ifd/gps/subifd:{ulong=17}";

        /// <summary>
        /// Map Datum
        /// </summary>
        public static readonly string GpsMapDatum = "/app1/ifd/gps/subifd:{ulong=18}";

        /// <summary>
        /// Latitude reference for destination
        /// </summary>
        public static readonly string GpsDestLatitudeRef = "/app1/ifd/gps/subifd:{ulong=19}";

        /// <summary>
        /// Latitude coordinates destination
        /// </summary>
        public static readonly string GpsDestLatitude = "/app1/ifd/gps/subifd:{ulong=20}";

        /// <summary>
        /// Longitude reference for destination
        /// </summary>
        public static readonly string GpsDestLongitudeRef = "/app1/ifd/gps/subifd:{ulong=21}";

        /// <summary>
        /// Longitude coordinates destination
        /// </summary>
        public static readonly string GpsDestLongitude = "/app1/ifd/gps/subifd:{ulong=22}";

        /// <summary>
        /// Bearing unit
        /// </summary>
        public static readonly string GpsDestBearingRef = "/app1/ifd/gps/subifd:{ulong=23}";

        /// <summary>
        /// Bearing
        /// </summary>
        public static readonly string GpsDestBearing = "/app1/ifd/gps/subifd:{ulong=24}";

        /// <summary>
        /// Distance unit
        /// </summary>
        public static readonly string GpsDestDistanceRef = "/app1/ifd/gps/subifd:{ulong=25}";

        /// <summary>
        /// Distance
        /// </summary>
        public static readonly string GpsDestDistance = "/app1/ifd/gps/subifd:{ulong=26}";

        /// <summary>
        /// Name of GPS processing method
        /// </summary>
        public static readonly string GpsProcessingMethod = "/app1/ifd/gps/subifd:{ulong=27}";

        /// <summary>
        /// Name of GPS area
        /// </summary>
        public static readonly string GpsAreaInformation = "/app1/ifd/gps/subifd:{ulong=28}";

        /// <summary>
        /// GPS date stamp
        /// </summary>
        public static readonly string GpsDateStamp = "/app1/ifd/gps/subifd:{ulong=29}";

        /// <summary>
        /// GPS differential correction
        /// </summary>
        public static readonly string GpsDifferential = "/app1/ifd/gps/subifd:{ulong=30}";
    }
}
// ReSharper restore InconsistentNaming
