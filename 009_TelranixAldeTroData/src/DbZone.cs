namespace Telranix.AldeTro.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using Telranix.AldeTro.Data.Papers;

    /// <summary>
    /// Describes a database zone
    /// </summary>
    public class DbZone : DbObject
    {
        /// <summary>
        /// Gets the identifier
        /// </summary>
        public int Id { get; internal set; }

        /// <summary>
        /// Gets or sets the guid
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets the paper kind identifier
        /// </summary>
        public int PaperKindId { get; internal set; }

        /// <summary>
        /// Gets or sets the size
        /// </summary>
        public Size Size { get; set; }

        /// <summary>
        /// Gets or sets the side
        /// </summary>
        public PaperSide Side { get; set; }

        /// <summary>
        /// Gets or sets the Bleed
        /// </summary>
        public Thickness Bleed { get; set; }

        /// <summary>
        /// Gets or sets the safe area
        /// </summary>
        public Thickness SafeArea { get; set; }

        /// <summary>
        /// Gets or sets the crop mask
        /// </summary>
        public Geometry CropMask { get; set; }

        /// <summary>
        /// Gets or sets the bleed mask
        /// </summary>
        public Geometry BleedMask { get; set; }

        /// <summary>
        /// Gets or sets the safe area mask
        /// </summary>
        public Geometry SafeAreaMask { get; set; }

        private DoubleCollection _horizontalFolds = new DoubleCollection();

        /// <summary>
        /// Gets the horizontal folds
        /// </summary>
        public DoubleCollection HorizontalFolds
        {
            get
            {
                return _horizontalFolds;
            }

            set
            {
                _horizontalFolds = value;
            }
        }

        private DoubleCollection _verticalFolds = new DoubleCollection();

        /// <summary>
        /// Gets the vertical folds
        /// </summary>
        public DoubleCollection VerticalFolds
        {
            get
            {
                return _verticalFolds;
            }

            set
            {
                _verticalFolds = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the zone has folds
        /// </summary>
        public bool HasFolds
        {
            get
            {
                // This throws if either fold collection has been set to null.
                return HorizontalFolds.Count > 0 || VerticalFolds.Count > 0;
            }
        }

        /// <summary>
        /// Gets or sets the landscape rotation
        /// </summary>
        public RotateType LandscapeRotation { get; set; }

        /// <summary>
        /// Gets or sets the portrait rotation
        /// </summary>
        public RotateType PortraitRotation { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZone"/> class
        /// </summary>
        public DbZone()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZone"/> class
        /// </summary>
        /// <param name="zone">The zone which will be used to initialize properties</param>
        internal DbZone(Zone zone)
        {
            ThicknessConverter thicknessConverter = new ThicknessConverter();
            Id = zone.Id;
            Guid = zone.Guid;
            PaperKindId = zone.PaperKind.Id;
            Size = Size.Parse(zone.Size);
            // Side is converted through its name, so the source enum and PaperSide must share
            // member names. A name missing from PaperSide makes Enum.Parse throw.
            Side = (PaperSide)Enum.Parse(typeof(PaperSide), zone.Side.ToString());
            // Only null is checked here, so an empty string reaches the parser. The fold
            // collections keep their empty instances when no text is stored.
            if (zone.Bleed != null)
            {
                Bleed = (Thickness)thicknessConverter.ConvertFromInvariantString(zone.Bleed);
            }

            if (zone.SafeArea != null)
            {
                SafeArea = (Thickness)thicknessConverter.ConvertFromInvariantString(zone.SafeArea);
            }

            if (zone.CropMask != null)
            {
                CropMask = Geometry.Parse(zone.CropMask);
            }

            if (zone.BleedMask != null)
            {
                BleedMask = Geometry.Parse(zone.BleedMask);
            }

            if (zone.SafeAreaMask != null)
            {
                SafeAreaMask = Geometry.Parse(zone.SafeAreaMask);
            }

            if (zone.HorizontalFolds != null)
            {
                HorizontalFolds = DoubleCollection.Parse(zone.HorizontalFolds);
            }

            if (zone.VerticalFolds != null)
            {
                VerticalFolds = DoubleCollection.Parse(zone.VerticalFolds);
            }

            // Rotations are also converted by name, with the same requirement that the names match
            // RotateType.
            PortraitRotation = (RotateType)Enum.Parse(typeof(RotateType), zone.PortraitRotation.ToString());
            LandscapeRotation = (RotateType)Enum.Parse(typeof(RotateType), zone.LandscapeRotation.ToString());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZone"/> class
        /// </summary>
        /// <param name="zone">The zone which will be used to initialize properties</param>
        /// <param name="paperKind">The paper kind on which the zone is defined</param>
        internal DbZone(BeldeLor.Services.Contracts.ZoneDTO zone, BeldeLor.Services.Contracts.PaperKindDTO paperKind)
        {
            ThicknessConverter thicknessConverter = new ThicknessConverter();
            Id = zone.Id;
            PaperKindId = paperKind.Id;
            Size = Size.Parse(zone.Size);
            // An empty side, or the transfer name "BothSides", maps to FrontAndBack. Any other
            // text must match a PaperSide name exactly or Enum.Parse throws.
            if ((zone.Side == "") || (zone.Side == "BothSides"))
            {
                Side = PaperSide.FrontAndBack;
            }
            else
            {
                Side = (PaperSide)Enum.Parse(typeof(PaperSide), zone.Side.ToString());
            }

            // A null or empty bleed leaves Bleed at its default, a zero Thickness. The other
            // optional fields below likewise keep their defaults or empty collections.
            if (string.IsNullOrEmpty(zone.Bleed) == false)
            {
                Bleed = (Thickness)thicknessConverter.ConvertFromInvariantString(zone.Bleed);
            }

            if (string.IsNullOrEmpty(zone.SafeArea) == false)
            {
                SafeArea = (Thickness)thicknessConverter.ConvertFromInvariantString(zone.SafeArea);
            }

            // The transfer object's Data field carries the crop mask geometry.
            if (string.IsNullOrEmpty(zone.Data) == false)
            {
                CropMask = Geometry.Parse(zone.Data);
            }

            if (string.IsNullOrEmpty(zone.BleedMask) == false)
            {
                BleedMask = Geometry.Parse(zone.BleedMask);
            }

            if (string.IsNullOrEmpty(zone.SafeAreaMask) == false)
            {
                SafeAreaMask = Geometry.Parse(zone.SafeAreaMask);
            }

            if (string.IsNullOrEmpty(zone.HorizontalFolds) == false)
            {
                HorizontalFolds = DoubleCollection.Parse(zone.HorizontalFolds);
            }

            if (string.IsNullOrEmpty(zone.VerticalFolds) == false)
            {
                VerticalFolds = DoubleCollection.Parse(zone.VerticalFolds);
            }

            // Rotations are derived from the paper kind, not read from the zone. A landscape paper
            // kind gets LandscapeRotation None and PortraitRotation Rotate270, and a portrait one
            // gets the reverse.
            LandscapeRotation = paperKind.IsLandscape ? RotateType.None : RotateType.Rotate270;
            PortraitRotation = paperKind.IsLandscape ? RotateType.Rotate270 : RotateType.None;
        }

        /// <summary>
        /// Gets the database parameters
        /// </summary>
        /// <param name="includeId">A boolean value indicating if parameter array will contains id parameters</param>
        /// <returns>The parameters</returns>
        internal override SqlCeParameter[] GetParameters(bool includeId)
        {
            List<SqlCeParameter> parameters = new List<SqlCeParameter>();
            // When includeId is true, @Id comes first, matching the first value added in
            // GetValues. The remaining order must stay identical between the two methods.
            if (includeId)
            {
                parameters.Add(new SqlCeParameter("@Id", SqlDbType.Int));
            }

            parameters.Add(new SqlCeParameter("@Guid", SqlDbType.UniqueIdentifier));
            parameters.Add(new SqlCeParameter("@PaperKindId", SqlDbType.Int));
            parameters.Add(new SqlCeParameter("@Size", SqlDbType.NVarChar));
            parameters.Add(new SqlCeParameter("@Side", SqlDbType.Int));
            parameters.Add(new SqlCeParameter("@Bleed", SqlDbType.NVarChar));
            parameters.Add(new SqlCeParameter("@SafeArea", SqlDbType.NVarChar));
            parameters.Add(new SqlCeParameter("@CropMask", SqlDbType.NText) { IsNullable = true });
            parameters.Add(new SqlCeParameter("@BleedMask", SqlDbType.NText) { IsNullable = true });
            parameters.Add(new SqlCeParameter("@SafeAreaMask", SqlDbType.NText) { IsNullable = true });
            parameters.Add(new SqlCeParameter("@HorizontalFolds", SqlDbType.NVarChar) { IsNullable = true });
            parameters.Add(new SqlCeParameter("@VerticalFolds", SqlDbType.NVarChar) { IsNullable = true });
            parameters.Add(new SqlCeParameter("@PortraitRotation", SqlDbType.Int));
            parameters.Add(new SqlCeParameter("@LandscapeRotation", SqlDbType.Int));
            return parameters.ToArray();
        }

        /// <summary>
        /// Gets values that correspond to parameters
        /// </summary>
        /// <param name="includeId">A boolean value indicating if values array will contains identifier values</param>
        /// <returns>The values</returns>
        internal override object[] GetValues(bool includeId)
        {
            // Values must follow exactly the parameter order from GetParameters, including the
            // optional leading Id.
            List<object> values = new List<object>();
            if (includeId)
            {
                values.Add(Id);
            }

            values.Add(Guid);
            values.Add(PaperKindId);
            values.Add(Size.ToString(CultureInfo.InvariantCulture));
            // Side and the rotations are stored as their integer enum values, so renumbering those
            // enums changes the meaning of stored rows.
            values.Add((int)Side);
            // Bleed and SafeArea are written with Thickness.ToString() and no culture, but are
            // read back with ConvertFromInvariantString.
            values.Add(Bleed.ToString());
            values.Add(SafeArea.ToString());
            // Masks are stored in abbreviated geometry text, which Geometry.Parse reads when
            // loading. A null mask is stored as null.
            values.Add(CropMask != null ? Telranix.Core.GeometryHelper.ToAbbreviatedGeometry(CropMask) : null);
            values.Add(BleedMask != null ? Telranix.Core.GeometryHelper.ToAbbreviatedGeometry(BleedMask) : null);
            values.Add(SafeAreaMask != null ? Telranix.Core.GeometryHelper.ToAbbreviatedGeometry(SafeAreaMask) : null);
            // Empty fold collections are stored as null, so HasFolds stays false after a round
            // trip.
            values.Add((HorizontalFolds != null) && (HorizontalFolds.Count > 0) ? HorizontalFolds.ToString(CultureInfo.InvariantCulture) : null);
            values.Add((VerticalFolds != null) && (VerticalFolds.Count > 0) ? VerticalFolds.ToString(CultureInfo.InvariantCulture) : null);
            values.Add((int)PortraitRotation);
            values.Add((int)LandscapeRotation);
            return values.ToArray();
        }

        /// <summary>
        /// Gets the rotation for the specified orientation
        /// </summary>
        /// <param name="orientation">The orientation for which the rotation must be found</param>
        /// <returns>The rotation</returns>
        public RotateType GetRotation(PaperOrientation orientation)
        {
            // Every orientation other than Landscape uses the portrait rotation.
            if (orientation != PaperOrientation.Landscape)
            {
                return PortraitRotation;
            }
            else
            {
                return LandscapeRotation;
            }
        }
    }
}
