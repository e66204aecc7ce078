/*
 * Models a paper kind and its zones, built from either a PaperKind entity or a PaperKindDTO, and
 * supplies matching SQL CE parameter and value arrays for inserting or updating it. Its main job
 * is turning the stored zones into a list of physical zones. Each FrontAndBack zone yields a front
 * zone in its own slot and a mirrored back zone after all stored zones, so ZoneCount, GetZones and
 * GetOrCreateZone must agree on that numbering. Each produced zone is rotated for the requested
 * orientation unless told not to. It is then converted from the paper's Unit into WPF
 * device-independent pixels through LengthConverter, with masks and folds mapped into those pixel
 * rectangles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Telranix.AldeTro.Data.Papers;
using BeldeLor.Services.Contracts;

namespace Telranix.AldeTro.Data
{
  public class DbPaperKind : DbObject
  {
    #region Private Members

    /// <summary>
    /// Shared converter behind ConvertLength; GetThumbnail creates its own instead.
    /// </summary>
    private static LengthConverter s_lengthConverter;
    private static Dictionary<PaperUnit, string> s_unitDict;

    #endregion

    #region Constructors

    /// <summary>
    /// Fills the unit-suffix table once per AppDomain, pairing each PaperUnit with the suffix text
    /// LengthConverter understands.
    /// </summary>
    static DbPaperKind()
    {
      s_lengthConverter = new LengthConverter();
      s_unitDict = new Dictionary<PaperUnit, string>();
      s_unitDict.Add(PaperUnit.Centimeters, "cm");
      s_unitDict.Add(PaperUnit.Inches, "in");
    }

    #endregion

    #region Public Properties

    public int Id { get; internal set; }

    public Guid Guid { get; set; }

    /// <summary>
    /// Appended as a suffix to every number before LengthConverter parses it, so it must be a unit
    /// text the converter accepts, such as "cm" or "in".
    /// </summary>
    public string Unit 
    { 
      get; 
      set; 
    }

    public bool IsLandscape { get; set; }

    public bool CanLandscape { get; set; }

    public bool CanPortrait { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public DbZoneCollection Zones 
    { 
      get 
      { 
        return _zones; 
      } 
    }

    /// <summary>
    /// Zones as stored, in Unit measures; GetOrCreateZone builds new DbZone objects and wraps masks
    /// in new geometries rather than altering these.
    /// </summary>
    private DbZoneCollection _zones = new DbZoneCollection();

    /// <summary>
    /// Counts physical zones: a FrontAndBack zone counts twice, so stored zones [Front,
    /// FrontAndBack] give 3, the same count GetZones iterates over.
    /// </summary>
    public int ZoneCount
    {
      get
      {
        int count = 0;
        foreach (DbZone zone in Zones)
          count += zone.Side == PaperSide.FrontAndBack ? 2 : 1;
        return count;
      }
    }

    /// <summary>
    /// True as soon as any stored zone prints on the back, either alone or as FrontAndBack; an
    /// empty collection gives false.
    /// </summary>
    public bool IsTwoSided
    {
      get
      {
        foreach (DbZone zone in Zones)
        {
          if (zone.Side == PaperSide.FrontAndBack || zone.Side == PaperSide.Back)
            return true;
        }
        return false;
      }
    }

    #endregion

    #region Constructors

    public DbPaperKind() : base() { }

    /// <summary>
    /// Takes name and description from the first locale, which throws if Locales is empty;
    /// ignoreName skips that, as DbTemplate does when caching paper kinds.
    /// </summary>
    public DbPaperKind(PaperKind paperKind, bool ignoreName = false) : base()
    {
      Id = paperKind.Id;
      Guid = paperKind.Guid;
      Unit = paperKind.Unit;

      IsLandscape = paperKind.IsLandscape;
      CanLandscape = paperKind.CanLandscape;
      CanPortrait = paperKind.CanPortrait;

      if (!ignoreName)
      {
        PaperKindLocale locale = paperKind.Locales.First();
        Name = locale.Name;
        Description = locale.Description;
      }

      foreach (Zone zone in paperKind.Zones)
        Zones.Add(new DbZone(zone));
    }

    /// <summary>
    /// A null Units value falls back to centimetres.
    /// </summary>
    public DbPaperKind(PaperKindDTO paperKind, bool ignoreName = false)
    {
      Id = paperKind.Id;
      Unit = (paperKind.Units == null ? "cm" : paperKind.Units.Trim()); // See PP-1529 for the trim

      IsLandscape = paperKind.IsLandscape;
      CanLandscape = paperKind.CanLandscape;
      CanPortrait = paperKind.CanPortrait;

      if (!ignoreName)
      {
        Name = paperKind.Name;
        Description = paperKind.Description;
      }

      // Zones are sorted by ZoneIndex so that position in Zones matches the index numbering
      // GetOrCreateZone relies on.
      foreach (ZoneDTO zone in paperKind.Zones.OrderBy(z => z.ZoneIndex))
        Zones.Add(new DbZone(zone, paperKind));
    }

    #endregion

    #region Public Methods

    /// <summary> 
    /// Get the parameters array required for INSERT or UPDATE. 
    /// </summary> 
    /// <param name="includeId">If true, will fetch all params including the Id (false for update)</param> 
    /// <returns>Parameters for edit or create</returns>
    internal override SqlCeParameter[] GetParameters(bool includeId)
    {
      // Order and count must match GetValues exactly, since the arrays are paired by position; Id
      // leads only when includeId is true.
      var parameters = new List<SqlCeParameter>();

      if (includeId)
        parameters.Add(new SqlCeParameter("@Id", SqlDbType.Int));

      parameters.Add(new SqlCeParameter("@Guid", SqlDbType.UniqueIdentifier));
      parameters.Add(new SqlCeParameter("@Unit", SqlDbType.NVarChar));

      parameters.Add(new SqlCeParameter("@IsLandscape", SqlDbType.Bit));
      parameters.Add(new SqlCeParameter("@CanLandscape", SqlDbType.Bit));
      parameters.Add(new SqlCeParameter("@CanPortrait", SqlDbType.Bit));

      return parameters.ToArray();
    }

    /// <summary> 
    /// Get an array of values required for INSERT or UPDATE. 
    /// </summary> 
    /// <param name="includeId">If true, will fetch all values including the Id (false for update)</param> 
    /// <returns>Parameter values for edit or create</returns>
    internal override object[] GetValues(bool includeId)
    {
      // Values are added in the same order as the parameters from GetParameters.
      var values = new List<object>();

      if (includeId)
        values.Add(Id);

      values.Add(Guid);
      values.Add(Unit);

      values.Add(IsLandscape);
      values.Add(CanLandscape);
      values.Add(CanPortrait);

      return values.ToArray();
    }

    /// <summary>
    /// Draws only the first zone, so at least one zone must exist. Its size is converted to pixels,
    /// and the crop mask, if any, is stretched to that size; otherwise a plain rectangle is used.
    /// </summary>
    public UIElement GetThumbnail(int longEdge = 240)
    {
      LengthConverter lengthConverter = new LengthConverter();
      var w = (double)lengthConverter.ConvertFromString(Zones[0].Size.Width + Unit);
      var h = (double)lengthConverter.ConvertFromString(Zones[0].Size.Height + Unit);

      Path thumbnail = new Path();
      thumbnail.Fill = Brushes.White;
      thumbnail.Stroke = Brushes.Black;
      thumbnail.StrokeThickness = 1;

      Geometry cropMask = Zones[0].CropMask;
      if (cropMask != null)
      {
        // The mask is cloned before its Transform is set, so the stored zone's geometry keeps its
        // own transform.
        cropMask = cropMask.CloneCurrentValue();
        var rect = cropMask.Bounds;
        var transform = new TransformGroup();
        transform.Children.Add(new TranslateTransform(-rect.X, -rect.Y));
        // Moves the mask's bounds to the origin, then stretches them to exactly w by h.
        transform.Children.Add(new ScaleTransform(w / rect.Width, h / rect.Height));
        cropMask.Transform = transform;
      }
      else
        cropMask = new RectangleGeometry(new Rect(0, 0, w, h));

      // Sizing the Path from render bounds with the same 1-pixel pen keeps the stroke inside the
      // element.
      Rect renderBounds = cropMask.GetRenderBounds(new Pen(thumbnail.Stroke, thumbnail.StrokeThickness));
      thumbnail.Width = renderBounds.Width;
      thumbnail.Height = renderBounds.Height;
      thumbnail.Data = cropMask;

      return thumbnail;
    }

    /// <summary>
    /// Parses the number with Unit appended, e.g. 2.5 with Unit "in" gives "2.5in", which becomes
    /// 240 pixels at 96 per inch.
    /// </summary>
    public double ConvertLength(double length)
    {
      return (double)s_lengthConverter.ConvertFromString(length.ToString() + Unit);
    }

    public Size ConvertSize(Size size)
    {
      double width = ConvertLength(size.Width);
      double height = ConvertLength(size.Height);
      return new Size(width, height);
    }

    public Thickness ConvertThickness(Thickness thickness)
    {
      double left = ConvertLength(thickness.Left);
      double top = ConvertLength(thickness.Top);
      double right = ConvertLength(thickness.Right);
      double bottom = ConvertLength(thickness.Bottom);
      return new Thickness(left, top, right, bottom);
    }

    /// <summary>
    /// Indices below Zones.Count map to stored zones; higher indices map, in order, to the back
    /// sides of FrontAndBack zones. The result is a new zone in pixels, rotated for orientation
    /// unless ignoreOrientation is true.
    /// </summary>
    public DbZone GetOrCreateZone(int zoneIndex, PaperOrientation orientation, bool ignoreOrientation = false)
    {
      DbZone zone = null;

      if (zoneIndex < Zones.Count)
      {
        DbZone source = Zones[zoneIndex];
        zone = new DbZone();
        zone.Side = source.Side;
        // The stored slot stands for the front; the back is produced through the higher indices.
        if (zone.Side == PaperSide.FrontAndBack)
          zone.Side = PaperSide.Front;

        zone.Size = source.Size;
        zone.Bleed = source.Bleed;
        zone.SafeArea = source.SafeArea;
        zone.LandscapeRotation = source.LandscapeRotation;
        zone.PortraitRotation = source.PortraitRotation;

        foreach (double fold in source.HorizontalFolds)
          zone.HorizontalFolds.Add(fold);
        foreach (double fold in source.VerticalFolds)
          zone.VerticalFolds.Add(fold);

        if (source.CropMask != null)
        {
          PathGeometry cropMask = new PathGeometry();
          cropMask.AddGeometry(source.CropMask);
          zone.CropMask = cropMask;
        }
        if (source.BleedMask != null)
        {
          PathGeometry bleedMask = new PathGeometry();
          bleedMask.AddGeometry(source.BleedMask);
          zone.BleedMask = bleedMask;
        }
        if (source.SafeAreaMask != null)
        {
          PathGeometry safeAreaMask = new PathGeometry();
          safeAreaMask.AddGeometry(source.SafeAreaMask);
          zone.SafeAreaMask = safeAreaMask;
        }
      }
      else
      {
        // Counts through FrontAndBack zones only. With Zones [Front, FrontAndBack, FrontAndBack],
        // index 4 becomes 1; the first FrontAndBack decrements it to 0 and the second yields the
        // back zone.
        zoneIndex -= Zones.Count;
        foreach (DbZone source in Zones)
        {
          if (source.Side != PaperSide.FrontAndBack)
            continue;

          if (zoneIndex == 0)
          {
            // Back side: mirror the front side horizontally
            zone = new DbZone { Side = PaperSide.Back };
            zone.Size = source.Size;
            // Left and right swap because the back is the front seen mirrored; top and bottom
            // stay.
            zone.Bleed = new Thickness(source.Bleed.Right, source.Bleed.Top, source.Bleed.Left, source.Bleed.Bottom);
            zone.SafeArea = new Thickness(source.SafeArea.Right, source.SafeArea.Top, source.SafeArea.Left, source.SafeArea.Bottom);
            zone.LandscapeRotation = source.LandscapeRotation;
            zone.PortraitRotation = source.PortraitRotation;

            foreach (double fold in source.HorizontalFolds)
              zone.HorizontalFolds.Add(fold);
            // A vertical fold 3 from the left on a 10-wide zone lies 7 from the left on the
            // mirrored side.
            foreach (double fold in source.VerticalFolds)
              zone.VerticalFolds.Add(source.Size.Width - fold);

            if (source.CropMask != null)
            {
              PathGeometry cropMask = new PathGeometry();
              GeometryGroup group = new GeometryGroup();
              group.Children.Add(source.CropMask);
              // Flipping about x = 0 leaves the mask at negative x; its position is corrected
              // later by CreateTransform, which maps its bounds onto the target rectangle.
              group.Transform = new ScaleTransform { ScaleX = -1, ScaleY = 1 };
              cropMask.AddGeometry(group);
              zone.CropMask = cropMask;
            }
            if (source.BleedMask != null)
            {
              PathGeometry bleedMask = new PathGeometry();
              GeometryGroup group = new GeometryGroup();
              group.Children.Add(source.BleedMask);
              group.Transform = new ScaleTransform { ScaleX = -1, ScaleY = 1 };
              bleedMask.AddGeometry(group);
              zone.BleedMask = bleedMask;
            }
            if (source.SafeAreaMask != null)
            {
              PathGeometry safeAreaMask = new PathGeometry();
              GeometryGroup group = new GeometryGroup();
              group.Children.Add(source.SafeAreaMask);
              group.Transform = new ScaleTransform { ScaleX = -1, ScaleY = 1 };
              safeAreaMask.AddGeometry(group);
              zone.SafeAreaMask = safeAreaMask;
            }
            break;
          }

          zoneIndex--;
        }
      }

      // Reached when zoneIndex is at or beyond ZoneCount, including any index on a paper kind with
      // no zones.
      if (zone == null)
        throw new IndexOutOfRangeException("zoneIndex");

      RotateType rotation = zone.GetRotation(orientation);
      if (!ignoreOrientation && rotation != RotateType.None)
      {
        DbZone rotated = new DbZone { Side = zone.Side };

        // Quarter turns swap width and height; a half turn keeps them.
        if (rotation != RotateType.Rotate180)
          rotated.Size = new Size(zone.Size.Height, zone.Size.Width);
        else
          rotated.Size = new Size(zone.Size.Width, zone.Size.Height);

        if (rotation == RotateType.RotateRight)
        {
          rotated.Bleed = zone.Bleed.RotateRight();
          rotated.SafeArea = zone.SafeArea.RotateRight();
        }
        else if (rotation == RotateType.RotateLeft)
        {
          rotated.Bleed = zone.Bleed.RotateLeft();
          rotated.SafeArea = zone.SafeArea.RotateLeft();
        }
        else if (rotation == RotateType.Rotate180)
        {
          rotated.Bleed = zone.Bleed.Rotate180();
          rotated.SafeArea = zone.SafeArea.Rotate180();
        }

        // For a right turn, a point (x, y) moves to (newWidth - y, x). On a 10 by 20 zone, a
        // horizontal fold at y = 5 becomes a vertical fold at x = 20 - 5 = 15. Vertical folds keep
        // their offset as horizontal ones.
        foreach (double fold in zone.HorizontalFolds)
        {
          if (rotation == RotateType.RotateRight)
            rotated.VerticalFolds.Add(rotated.Size.Width - fold);
          else if (rotation == RotateType.RotateLeft)
            rotated.VerticalFolds.Add(fold);
          else if (rotation == RotateType.Rotate180)
            rotated.HorizontalFolds.Add(rotated.Size.Height - fold);
        }

        foreach (double fold in zone.VerticalFolds)
        {
          if (rotation == RotateType.RotateRight)
            rotated.HorizontalFolds.Add(fold);
          else if (rotation == RotateType.RotateLeft)
            rotated.HorizontalFolds.Add(rotated.Size.Height - fold);
          else if (rotation == RotateType.Rotate180)
            rotated.VerticalFolds.Add(rotated.Size.Width - fold);
        }

        // Rotation is about the origin, so the rotated mask may lie at negative coordinates;
        // CreateTransform below repositions it.
        double angle = rotation == RotateType.Rotate180 ? 180 : rotation == RotateType.RotateRight ? 90 : -90;

        if (zone.CropMask != null)
        {
          PathGeometry cropMask = new PathGeometry();
          GeometryGroup group = new GeometryGroup();
          group.Children.Add(zone.CropMask);
          group.Transform = new RotateTransform { Angle = angle };
          cropMask.AddGeometry(group);
          rotated.CropMask = cropMask;
        }
        if (zone.BleedMask != null)
        {
          PathGeometry bleedMask = new PathGeometry();
          GeometryGroup group = new GeometryGroup();
          group.Children.Add(zone.BleedMask);
          group.Transform = new RotateTransform { Angle = angle };
          bleedMask.AddGeometry(group);
          rotated.BleedMask = bleedMask;
        }
        if (zone.SafeAreaMask != null)
        {
          PathGeometry safeAreaMask = new PathGeometry();
          GeometryGroup group = new GeometryGroup();
          group.Children.Add(zone.SafeAreaMask);
          group.Transform = new RotateTransform { Angle = angle };
          safeAreaMask.AddGeometry(group);
          rotated.SafeAreaMask = safeAreaMask;
        }

        zone = rotated;
      }

      // From here on, all values are pixels. The size is enlarged by the bleed, so it spans the
      // full bleed area that bleedRect covers.
      zone.Size = ConvertSize(zone.Size);
      zone.Bleed = ConvertThickness(zone.Bleed);
      zone.Size = new Size(zone.Size.Width + zone.Bleed.Width(), zone.Size.Height + zone.Bleed.Height());
      zone.SafeArea = ConvertThickness(zone.SafeArea);

      Rect bleedRect = new Rect(0, 0, zone.Size.Width, zone.Size.Height);
      // The crop and safe rectangles are derived from the bleed rectangle with the bleed and
      // safe-area thickness. Each mask is then fitted to its own rectangle.
      Rect cropRect = MathExtentions.Inflate(bleedRect, zone.Bleed.Opposite());
      Rect safeRect = MathExtentions.Inflate(cropRect, zone.SafeArea.Opposite());

      // Replacing Transform here only touches the new geometries built above, and it overrides any
      // offset left by mirroring or rotation.
      if (zone.CropMask != null)
        zone.CropMask.Transform = CreateTransform(zone.CropMask.Bounds, cropRect);
      if (zone.BleedMask != null)
        zone.BleedMask.Transform = CreateTransform(zone.BleedMask.Bounds, bleedRect);
      if (zone.SafeAreaMask != null)
        zone.SafeAreaMask.Transform = CreateTransform(zone.SafeAreaMask.Bounds, safeRect);

      // Folds are measured from the trim edge, but coordinates start at the bleed edge. With a 0.3
      // cm top bleed (about 11.34 px), a fold at 5 cm (about 188.98 px) ends at about 200.31 px.
      for (int i = 0; i < zone.HorizontalFolds.Count; i++)
        zone.HorizontalFolds[i] = zone.Bleed.Top + ConvertLength(zone.HorizontalFolds[i]);
      for (int i = 0; i < zone.VerticalFolds.Count; i++)
        zone.VerticalFolds[i] = zone.Bleed.Left + ConvertLength(zone.VerticalFolds[i]);

      return zone;
    }

    /// <summary>
    /// With ignoreOrientation true, the Landscape argument has no effect, so this returns unrotated
    /// zones.
    /// </summary>
    public DbZoneCollection GetZones()
    {
      return GetZones(PaperOrientation.Landscape, true);
    }

    /// <summary>
    /// Produces one zone per ZoneCount index: stored zones first, then the back sides of
    /// FrontAndBack zones.
    /// </summary>
    public DbZoneCollection GetZones(PaperOrientation orientation, bool ignoreOrientation = false)
    {
      var zones = new DbZoneCollection();
      int count = ZoneCount;
      for (int i = 0; i < count; i++)
        zones.Add(GetOrCreateZone(i, orientation, ignoreOrientation));
      return zones;
    }

    /// <summary>
    /// Appends to the stored zones, the ones GetOrCreateZone reads from.
    /// </summary>
    public void AddChild(object value)
    {
      Zones.Add(value as DbZone);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Translates the source bounds' corner onto the target's corner, then scales about that
    /// corner. Source (-10, 0, 10, 20) to target (5, 5, 100, 200) shifts by (15, 5) and scales by
    /// 10 on both axes.
    /// </summary>
    private Transform CreateTransform(Rect sourceRect, Rect targetRect)
    {
      return new TransformGroup
      {
        Children =
        {
          new TranslateTransform
          {
            X = -sourceRect.X + targetRect.X,
            Y = -sourceRect.Y + targetRect.Y
          },
          new ScaleTransform
          {
            ScaleX = targetRect.Width / sourceRect.Width,
            ScaleY = targetRect.Height / sourceRect.Height,
            CenterX = targetRect.X,
            CenterY = targetRect.Y
          }
        }
      };
    }

    #endregion
  }
}
