namespace Telranix.AldeTro.Data
{
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Data.SqlServerCe;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Describes placement of a zone on a paper kind
    /// </summary>
    public class DbZonePlacement
    {
        /// <summary>
        /// Paper identifier
        /// </summary>
        public int PaperId { get; set; }

        /// <summary>
        /// Zone identifier
        /// </summary>
        public int ZoneId { get; set; }

        /// <summary>
        /// Origin
        /// </summary>
        public Point Origin { get; set; }

        /// <summary>
        /// Number of columns
        /// </summary>
        public int? Columns { get; set; }

        /// <summary>
        /// Number of rows
        /// </summary>
        public int? Rows { get; set; }

        /// <summary>
        /// Column spacing
        /// </summary>
        public double? ColumnSpacing { get; set; }

        /// <summary>
        /// Row spacing
        /// </summary>
        public double? RowSpacing { get; set; }

        private PointCollection _offsets = new PointCollection();

        /// <summary>
        /// Offsets
        /// </summary>
        public PointCollection Offsets
        {
            get
            {
                return _offsets;
            }

            set
            {
                _offsets = value;
            }
        }

        /// <summary>
        /// Maximum bleed required to fill the paper kind
        /// </summary>
        public Thickness? MaxBleed { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZonePlacement"/> class
        /// </summary>
        public DbZonePlacement()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZonePlacement"/> class
        /// </summary>
        /// <param name="zonePlacement">The zone placement which will be used to initialize properties</param>
        public DbZonePlacement(ZonePlacement zonePlacement)
        {
            ThicknessConverter thicknessConverter = new ThicknessConverter();
            PaperId = zonePlacement.PaperId;
            ZoneId = zonePlacement.ZoneId;
            // Origin is always expected; a null string here makes Point.Parse throw.
            Origin = Point.Parse(zonePlacement.Origin);
            Columns = zonePlacement.Columns;
            Rows = zonePlacement.Rows;
            ColumnSpacing = zonePlacement.ColumnSpacing;
            RowSpacing = zonePlacement.RowSpacing;
            // Offsets keeps its empty collection when the stored text is null or empty, so readers
            // never see a null collection from this constructor.
            if (string.IsNullOrEmpty(zonePlacement.Offsets) == false)
            {
                Offsets = PointCollection.Parse(zonePlacement.Offsets);
            }

            // MaxBleed stays null when no bleed text is stored.
            if (string.IsNullOrEmpty(zonePlacement.MaxBleed) == false)
            {
                MaxBleed = (Thickness)thicknessConverter.ConvertFromInvariantString(zonePlacement.MaxBleed);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DbZonePlacement"/> class
        /// </summary>
        /// <param name="zonePlacement">The zone placement which will be used to initialize properties</param>
        public DbZonePlacement(BeldeLor.Services.Contracts.ZonePlacementDTO zonePlacement)
        {
            ThicknessConverter thicknessConverter = new ThicknessConverter();
            // The transfer object's zone index is stored as the zone identifier.
            ZoneId = zonePlacement.ZoneIndex;
            // An empty or missing Location yields the point (0,0) rather than a parse error.
            // PaperId is not set here and stays 0, and Offsets stays an empty collection.
            Origin = string.IsNullOrEmpty(zonePlacement.Location) ? new Point() : Point.Parse(zonePlacement.Location);
            Columns = zonePlacement.Columns;
            Rows = zonePlacement.Rows;
            ColumnSpacing = zonePlacement.ColumnSpacing;
            RowSpacing = zonePlacement.RowSpacing;
            if (string.IsNullOrEmpty(zonePlacement.MaxBleed) == false)
            {
                MaxBleed = (Thickness)thicknessConverter.ConvertFromInvariantString(zonePlacement.MaxBleed);
            }
        }

        /// <summary>
        /// Gets the database parameters
        /// </summary>
        /// <returns>The parameters</returns>
        public SqlCeParameter[] GetParameters()
        {
            // The order and types must match the column order of the command that uses them, and
            // GetValues must return its values in the same order.
            return new List<SqlCeParameter>
            {
                new SqlCeParameter("@PaperId", SqlDbType.Int),
                new SqlCeParameter("@ZoneId", SqlDbType.Int),
                new SqlCeParameter("@Origin", SqlDbType.NVarChar),
                new SqlCeParameter("@Columns", SqlDbType.Int) { IsNullable = true },
                new SqlCeParameter("@Rows", SqlDbType.Int) { IsNullable = true },
                new SqlCeParameter("@ColumnSpacing", SqlDbType.Float) { IsNullable = true },
                new SqlCeParameter("@RowSpacing", SqlDbType.Float) { IsNullable = true },
                new SqlCeParameter("@Offsets", SqlDbType.NVarChar) { IsNullable = true },
                new SqlCeParameter("@MaxBleed", SqlDbType.NVarChar) { IsNullable = true }
            }.ToArray();
        }

        /// <summary>
        /// Gets values that correspond to parameters
        /// </summary>
        /// <returns>The parameter values</returns>
        public object[] GetValues()
        {
            // Values are listed in the same order as the parameters from GetParameters, so both
            // arrays must change together. Absent optional values become null, and an empty
            // Offsets collection is stored as null rather than an empty string.
            return new List<object>
            {
                PaperId,
                ZoneId,
                Origin.ToString(CultureInfo.InvariantCulture),
                Columns.HasValue ? (object)Columns.Value : null,
                Rows.HasValue ? (object)Rows.Value : null,
                ColumnSpacing.HasValue ? (object)ColumnSpacing.Value : null,
                RowSpacing.HasValue ? (object)RowSpacing.Value : null,
                (Offsets != null) && (Offsets.Count > 0) ? Offsets.ToString(CultureInfo.InvariantCulture) : null,
                MaxBleed.HasValue ? MaxBleed.Value.ToString() : null
            }.ToArray();
        }

        /// <summary>
        /// Gets a value indicating whether the placement is a grid placement.
        /// </summary>
        public bool IsGrid
        {
            get
            {
                // Only Rows decides whether this is a grid, even if Columns is null.
                return Rows.HasValue;
            }
        }
    }
}
