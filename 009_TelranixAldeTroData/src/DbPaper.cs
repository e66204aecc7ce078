/*
 * Turns a paper definition, loaded from a local Paper entity or a web service PaperDTO, into a row
 * object for the Papers table, and works out where copies of each zone fall on the printed sheets.
 * The zone placements supply an origin plus either a grid or a list of offsets. ZonesPerPage,
 * GetZoneLocation and GetPageCount split a run of copies into sheets, and the GetPageLayout
 * overloads and GetDocumentLayout build lists of items for each page from them. Zone indices past
 * the placement count stand for the back faces of FrontAndBack zones, which are mirrored
 * horizontally from their front position. Visual draws a small preview thumbnail, and two Asset
 * wrappers carry a paper or a paper kind.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Telranix.AldeTro.Data.Papers;
using BeldeLor.Services.Contracts;
using ICSharpCode.SharpZipLib.Zip;

namespace Telranix.AldeTro.Data
{
	//
	// This class represents a row of the Papers table.
	//
	public class DbPaper
	{

		public int Id { get; internal set; }
		public int PaperKindId { get; set; }
		public Guid Guid { get; set; }
		public Size Size { get; set; }
		public bool IsHidden { get; set; }
		public bool IsDoubleSided { get; set; }
		public bool IsMirrored { get; set; }

		public string Name { get; set; }
		public string Description { get; set; }
		public string Reference { get; set; }
		public string Publisher { get; set; }

		public DbPaperKind PaperKind { get; set; }
		public DbZonePlacementCollection ZonePlacements
		{
			get { return _zonePlacements; }
		}
		/// <summary>
		/// Created with the object and exposed only through a getter, so callers can fill the
		/// collection but never replace it.
		/// </summary>
		private DbZonePlacementCollection _zonePlacements = new DbZonePlacementCollection();

		public DbPaper()
		{
		}

		/// <summary>
		/// Creates a DbPaper from a Paper
		/// </summary>
		/// <param name="paper"></param>
		/// <param name="localeId"></param>
		public DbPaper(Paper paper, int localeId)
		{
			Id = paper.Id;
			Guid = paper.Guid;
			PaperKindId = paper.PaperKindId;
			Size = Size.Parse(paper.Size);
			IsDoubleSided = paper.IsDoubleSided;
			IsMirrored = paper.IsMirrored;
			IsHidden = paper.IsHidden;
			// Uses the locale whose LocaleId matches and otherwise falls back to the first locale
			// in the list.
			PaperLocale locale = paper.Locales.FirstOrDefault(l => l.LocaleId == localeId) ?? paper.Locales.First();
			Name = locale.Name;
			Description = locale.Description;
			Reference = locale.Reference;
			Publisher = locale.Publisher;
			PaperKind = new DbPaperKind(paper.PaperKind, false);
			foreach (ZonePlacement zonePlacement in paper.ZonePlacements)
			{
				ZonePlacements.Add(new DbZonePlacement(zonePlacement));
			}
		}

        /// <summary>
        /// Creates a DbPaper from a Webservice PaperDTO contract
        /// </summary>
        /// <param name="paper"></param>
        /// <param name="paperKind"></param>
        public DbPaper(BeldeLor.Services.Contracts.PaperDTO paper, BeldeLor.Services.Contracts.PaperKindDTO paperKind)
        {
            Id = paper.Id;
            PaperKindId = paper.PaperKindId;
            Size = Size.Parse(paper.Size);
            IsDoubleSided = paper.TwoSided;
            IsMirrored = paper.IsMirrorPrint;
            // The DTO has an availability flag, so hidden is its negation; the DTO also carries no
            // description, so Description is set empty.
            IsHidden = !paper.IsAvailable;
            Name = paper.Caption;
            Description = "";
            Reference = paper.Ref;
            Publisher = paper.Publisher;
            PaperKind = new DbPaperKind(paperKind, false);
            foreach (ZonePlacementDTO zonePlacement in paper.ZonePlacements)
            {
                ZonePlacements.Add(new DbZonePlacement(zonePlacement));
            }
        }


		/// <summary>
		/// Returns a set of parameters to be added into a Command.
		/// </summary>
		/// <returns></returns>
		public SqlCeParameter[] GetParameters(bool includeId)
		{
			// The parameters come out in the same order as the values from GetValues, and Id leads
			// both only when includeId is true, so the two arrays stay aligned by position.
			List<SqlCeParameter> parameters = new List<SqlCeParameter>();
			if (includeId)
				parameters.Add(new SqlCeParameter("@Id", System.Data.SqlDbType.Int));
			parameters.Add(new SqlCeParameter("@PaperKindId", System.Data.SqlDbType.Int));
			parameters.Add(new SqlCeParameter("@Guid", System.Data.SqlDbType.UniqueIdentifier));
			parameters.Add(new SqlCeParameter("@Size", System.Data.SqlDbType.NVarChar));
			parameters.Add(new SqlCeParameter("@IsDoubleSided", System.Data.SqlDbType.Bit));
			parameters.Add(new SqlCeParameter("@IsMirrored", System.Data.SqlDbType.Bit));
			parameters.Add(new SqlCeParameter("@IsHidden", System.Data.SqlDbType.Bit));
			return parameters.ToArray();
		}

		/// <summary>
		/// Returns the smallest Y among the placement origins, or 0 when there are no placements;
		/// for origins at Y 12 and Y 5 it returns 5.
		/// </summary>
		public double GetDrawingTop()
		{
			if (ZonePlacements.Count == 0)
				return 0.0;

			double top = double.MaxValue;
			foreach (var o in ZonePlacements)
				if (o.Origin.Y < top)
					top = o.Origin.Y;

			return top;
		}
		/// <summary>
		/// Returns the array of values to be used when submitting a SqlCeCommand.
		/// </summary>
		/// <returns></returns>
		public object[] GetValues(bool includeId)
		{
			List<object> values = new List<object>();
			if (includeId)
				values.Add(Id);
			values.Add(PaperKindId);
			values.Add(Guid);
			// Written with the invariant culture so that parsing it back does not depend on the
			// current culture's decimal separator.
			values.Add(Size.ToString(CultureInfo.InvariantCulture));
			values.Add(IsDoubleSided);
			values.Add(IsMirrored);
			values.Add(IsHidden);
			return values.ToArray();
		}
		/// <summary>
		/// Reads only the first placement: for a grid it is Rows times Columns (3 by 2 gives 6),
		/// otherwise the number of offsets, with at least 1 when the placement has no offsets.
		/// </summary>
		public int ZonesPerPage
		{
			get
			{
				DbZonePlacement zp = (DbZonePlacement)ZonePlacements[0];
				if (!zp.IsGrid)
					return Math.Max(zp.Offsets.Count, 1);
				return zp.Rows.Value * zp.Columns.Value;
			}
		}
		/// <summary>
		/// Convenience overloads that call the full GetZoneLocation and throw away the outputs they
		/// do not return.
		/// </summary>
		public Point GetZoneLocation(int zoneIndex, int copieIndex)
		{
			int pageIndex;
			Thickness maxBleed;
			return GetZoneLocation(zoneIndex, copieIndex, out pageIndex, out maxBleed);
		}
		public Point GetZoneLocation(int zoneIndex, int copieIndex, out int pageIndex)
		{

			Thickness maxBleed;
			return GetZoneLocation(zoneIndex, copieIndex, out pageIndex, out maxBleed);
		}

		/// <summary>
		/// Indices below the placement count select a placement directly; larger indices count
		/// through the FrontAndBack zones in order, so the first index past the count maps to the
		/// first FrontAndBack zone's placement; returns null when nothing matches.
		/// </summary>
		public DbZonePlacement GetZonePlacement(int zoneIndex)
		{
			DbZonePlacement zp = null;
			if (zoneIndex < ZonePlacements.Count)
				zp = (DbZonePlacement)ZonePlacements[zoneIndex];
			else
			{
				zoneIndex -= ZonePlacements.Count;
				foreach (var o in PaperKind.Zones)
				{
					if (o.Side == PaperSide.FrontAndBack)
					{
						if (zoneIndex == 0)
						{
							int realZoneIndex = PaperKind.Zones.IndexOf(o);
							zp = (DbZonePlacement)ZonePlacements[realZoneIndex];
							break;
						}
						else
							zoneIndex--;
					}
				}
			}
			return zp;
		}

		/// <summary>
		/// Determines the absolute position of a zone (1mm=1).
		/// </summary>
		/// <param name="zoneIndex">Zone Index relative to all the zone (back and front)</param>
		/// <param name="copieIndex">Index in the train of all the copies (Zone x ZonePerPage x PageCopies</param>
		/// <returns></returns>
		public Point GetZoneLocation(int zoneIndex, int copieIndex, out int pageIndex, out Thickness maxBleed)
		{
			
			// Splits the copy index into a sheet and a slot on that sheet: with 6 zones per page,
			// copy 14 gives pageIndex 2 and slot 2.
			pageIndex = copieIndex / ZonesPerPage;
			copieIndex %= ZonesPerPage;
			DbZonePlacement zp = null;
			if (zoneIndex < ZonePlacements.Count)
				zp = (DbZonePlacement)ZonePlacements[zoneIndex];
			else
			{
				// Past the placements, the index names the back face of the n-th FrontAndBack
				// zone, which is located by mirroring its front face.
				zoneIndex -= ZonePlacements.Count;
				foreach (var o in PaperKind.Zones)
				{
					
					if (o.Side == PaperSide.FrontAndBack)
					{
						
						
						if (zoneIndex == 0)
						{
							int realZoneIndex = PaperKind.Zones.IndexOf(o);
							int realPageIndex;
							// Recursing on the real zone gives the front position and bleed,
							// already converted; the page index from the recursion is discarded
							// because pageIndex was already set above.
							Point point = GetZoneLocation(realZoneIndex, copieIndex, out realPageIndex, out maxBleed);
							// Mirrors horizontally across the sheet: with a paper width of 210, a
							// zone width of 50 and a front X of 20, the back X is 210 − (20 + 50)
							// = 140.
							point.X = PaperKind.ConvertLength(this.Size.Width) - (point.X + PaperKind.ConvertLength(o.Size.Width));
							return point;
						}
						else
							zoneIndex--;
					}
				}
			}
			Point p;
			if (zp.IsGrid)
			{
				// Slots fill row by row: with 3 columns, slot 4 is row 1, column 1, so X moves by
				// one zone width plus one column spacing and Y by one zone height plus one row
				// spacing.
				int row = copieIndex / zp.Columns.Value;
				int column = copieIndex % zp.Columns.Value;
				Size zoneSize = PaperKind.Zones[zoneIndex].Size;
				var current = zp.Origin;
				p = new Point(current.X + column * ( zoneSize.Width + zp.ColumnSpacing.Value ), zp.Origin.Y + row * ( zoneSize.Height + zp.RowSpacing.Value ));
			}
			else if (zp.Offsets.Count > 0)
			{
				var current = zp.Origin;
				// Without a grid, each slot takes its own offset from the origin, picked by the
				// slot index.
				p = new Point(current.X + zp.Offsets[copieIndex].X, zp.Origin.Y + zp.Offsets[copieIndex].Y);
			}
			else
				p = zp.Origin;
			// A bleed set on the placement overrides the zone's own bleed, and each side is
			// converted with the same ConvertLength as the position.
			maxBleed = zp.MaxBleed.HasValue ? zp.MaxBleed.Value : PaperKind.Zones[zoneIndex].Bleed;
			maxBleed.Left = PaperKind.ConvertLength(maxBleed.Left);
			maxBleed.Top = PaperKind.ConvertLength(maxBleed.Top);
			maxBleed.Right = PaperKind.ConvertLength(maxBleed.Right);
			maxBleed.Bottom = PaperKind.ConvertLength(maxBleed.Bottom);
			// Grid and offset arithmetic happens in stored units, and only the final point is
			// converted.
			return new Point(PaperKind.ConvertLength(p.X), PaperKind.ConvertLength(p.Y));
		}

		/// <summary>
		/// True as soon as any placement has a bleed greater than zero on some side, taking the
		/// placement's MaxBleed or otherwise the bleed of the zone at the same index.
		/// </summary>
		public bool CanBleed
		{
			get
			{
				int i = 0;
				foreach (DbZonePlacement zonePlacement in ZonePlacements)
				{
					Thickness bleed = zonePlacement.MaxBleed ?? PaperKind.Zones[i].Bleed;
					if (bleed.Left.GreaterThan(0) || bleed.Top.GreaterThan(0) || bleed.Right.GreaterThan(0) || bleed.Bottom.GreaterThan(0))
						return true;
					i++;
				}
				return false;

			}
		}

		/// <summary>
		/// The first sheet only has room for the slots from startIndex on: with 8 zones per page,
		/// startIndex 5 and 10 copies, the first sheet takes 3 and the second 7, so 2 sheets, which
		/// become 4 pages for FrontAndBack.
		/// </summary>
		public int GetPageCount(int startIndex, int pageCopies, PaperSide side)
		{
			int pageCount = 0;
			int zonesPerPage = ZonesPerPage;
			while (pageCopies > 0)
			{
				int zonesToPrint = Math.Min(zonesPerPage - startIndex, pageCopies);
				startIndex = 0;
				pageCopies -= zonesToPrint;
				pageCount++;
			}
			return pageCount * (side == PaperSide.FrontAndBack ? 2 : 1);
		}

		/// <summary>
		/// Counts sheets the same way, then multiplies by copiesOfPrintJob and by 2 when duplex is
		/// false: 2 sheets, 1 job copy and no duplex give 4.
		/// </summary>
		public int GetPageCount(int startIndex, int pageCopies, bool duplex = false, int copiesOfPrintJob = 1)
		{
			int pageCount = 0;
			int zonesPerPage = ZonesPerPage;
			while (pageCopies > 0)
			{
				int zonesToPrint = Math.Min(zonesPerPage - startIndex, pageCopies);
				startIndex = 0;
				pageCopies -= zonesToPrint;
				pageCount++;
			}
			return pageCount * copiesOfPrintJob * (duplex ? 1 : 2);
		}

		/// <summary>
		/// Builds the whole document layout and returns the pageNumber-th non-null page that
		/// matches the side filter (front pages, back pages, or any page), or null when there are
		/// not enough of them.
		/// </summary>
		public PageLayout GetPageLayout(int pageNumber, int startIndex, int pageCopies, PaperSide side)
		{
			List<PageLayout> layout = GetDocumentLayout(startIndex, pageCopies);
			int originalPageNumber = 0;
			switch (side)
			{
				case PaperSide.Front:
					foreach (PageLayout o in layout)
						if (o !=null && !o.IsBack)
						{
							if (originalPageNumber == pageNumber)
								return o;
							originalPageNumber++;
						}
					break;
				case PaperSide.Back:
					foreach (PageLayout o in layout)
						if (o != null && o.IsBack)
						{
							if (originalPageNumber == pageNumber)
								return o;
							originalPageNumber++;
						}
					break;
				default:
					foreach (PageLayout o in layout)
						if (o != null)
						{
							if (originalPageNumber == pageNumber)
								return o;
							originalPageNumber++;
						}
					break;
			}
			return null;
		}

		public List<PageLayout> GetDocumentLayout(int startIndex, int pageCopies)
		{
			List<PageLayout> layouts = new List<PageLayout>();
			// Uses the non-duplex count, so the list has twice as many entries as sheets; entries
			// with no zone items come back as empty back-marked pages.
			int pageCount = GetPageCount(startIndex, pageCopies, false, 1);
			for (int i = 0; i < pageCount; i++)
				layouts.Add(GetPageLayout(i, startIndex, pageCopies, false, true, 1));
			return layouts;
		}

		/// <summary>
		/// Collects the items for one page: every zone whose face matches the page, with each copy
		/// slot on the corresponding sheet located by GetZoneLocation.
		/// </summary>
		public PageLayout GetPageLayout(int pageNumber, int startIndex, int pageCopies, bool duplex = false, bool collated = true, int copiesOfPrintJob = 1)
		{
			int pageCount = GetPageCount(startIndex, pageCopies, duplex, copiesOfPrintJob);
			PageLayout page = null;
			int currentPage = 0, zonesPerPage = ZonesPerPage;
			int zoneCount = PaperKind.ZoneCount;
			bool isTwoSided = PaperKind.IsTwoSided;
			if (pageNumber < pageCount)
			{
				bool shouldPlaceZone = false;
				// On two-sided paper, odd page numbers are back pages and even ones are front
				// pages; on one-sided paper only front zones are placed.
				if (isTwoSided)
					shouldPlaceZone = (pageNumber & 1) != 0;
				for (int zoneIndex = 0; zoneIndex < zoneCount; zoneIndex++)
				{
					// Indices past the real zones are the extra back faces of FrontAndBack zones,
					// so they always count as back.
					bool isBack = zoneIndex < PaperKind.Zones.Count ? PaperKind.Zones[zoneIndex].Side == PaperSide.Back : true;
					int realZoneIndex;
					if (zoneIndex < PaperKind.Zones.Count)
						realZoneIndex = zoneIndex;
					else
					{
						realZoneIndex = zoneIndex - PaperKind.Zones.Count;
						for (int i = 0; i < PaperKind.Zones.Count; i++)
						{
							if (PaperKind.Zones[i].Side == PaperSide.FrontAndBack)
							{
								if (realZoneIndex == 0)
								{
									realZoneIndex = i;
									break;
								}
								else
									realZoneIndex--;
							}
						}
					}

					if (isBack == shouldPlaceZone)
					{
						// Skips the sheets before this one, using up copies the same way
						// GetPageCount does; currentPage, startIndex and pageCopies are shared by
						// all zones of the loop, so the skipping happens only for the first
						// matching zone.
						for (int currentPageNumber = pageNumber / (isTwoSided ? 2 : 1); currentPage != currentPageNumber; currentPage++)
						{
							int zonesToPrint = Math.Min(zonesPerPage - startIndex, pageCopies);
							startIndex = 0;
							pageCopies -= zonesToPrint;
						}
						// With 8 zones per page, startIndex 5 and 10 copies, page 0 covers copies
						// 5 to 7 and page 1 covers copies 8 to 14, which GetZoneLocation turns
						// back into slots 0 to 6.
						int firstZoneIndex = startIndex + currentPage * zonesPerPage;
						int lastZoneIndex = firstZoneIndex + Math.Min(zonesPerPage - startIndex, pageCopies) - 1;
						for (int copieIndex = firstZoneIndex; copieIndex <= lastZoneIndex; copieIndex++)
						{
							int currentPageNumber;
							Thickness maxBleed;
							Point location = GetZoneLocation(zoneIndex, copieIndex, out currentPageNumber, out maxBleed);
							if (page == null)
								page = new PageLayout(isBack);
							page.Items.Add(new PageLayoutItem() { IsBack = isBack, PageNumber = pageNumber, ZoneIndex = zoneIndex, Location = location , MaxBleed = maxBleed});
						}
					}
				}
			}
			// A page where nothing was placed, including a page number beyond the count, comes
			// back as an empty page marked as back.
			return page ?? new PageLayout(true);
		}
		/// <summary>
		/// Builds a new preview canvas each time it is read: the paper scaled to 48 units on its
		/// longer side, with a folded corner and dashed outlines for every front zone slot.
		/// </summary>
		public Canvas Visual
		{
			get
			{
				Canvas prevWnd = new Canvas();
				try
				{
					Canvas wndClippedMargin = new Canvas();
					prevWnd.Children.Add(wndClippedMargin);
					wndClippedMargin.Width = PaperKind.ConvertLength(this.Size.Width);
					wndClippedMargin.Height = PaperKind.ConvertLength(this.Size.Height);
					// One factor for both axes keeps the aspect ratio: for a converted size of 210
					// by 297 it is 48/297, about 0.162, giving a thumbnail of 34 by 48 after
					// rounding.
					double wFactor = 48d / wndClippedMargin.Width;
					double hFactor = 48d / wndClippedMargin.Height;
					double factor = Math.Min(wFactor, hFactor);
					double pW = Math.Round(wndClippedMargin.Width * factor);
					double pH = Math.Round(wndClippedMargin.Height * factor);
					// The inner canvas stays in paper units and is scaled down by the render
					// transform, so the zone positions from GetZoneLocation can be used as they
					// are.
					wndClippedMargin.RenderTransform = new ScaleTransform { ScaleX = factor, ScaleY = factor };
					PathGeometry newGeo = new PathGeometry();
					PathFigure pFigure = new PathFigure();
					newGeo.Figures.Add(pFigure);
					// The clip outline is the thumbnail rectangle with its top-right corner cut
					// off diagonally by 6 units, matching the folded-corner triangle drawn below.
					pFigure.StartPoint = new Point(0, 0);
					pFigure.Segments.Add(new LineSegment { Point = new Point(pW - 6, 0) });
					pFigure.Segments.Add(new LineSegment { Point = new Point(pW, 6) });
					pFigure.Segments.Add(new LineSegment { Point = new Point(pW, pH) });
					pFigure.Segments.Add(new LineSegment { Point = new Point(0, pH) });
					pFigure.Segments.Add(new LineSegment { Point = new Point(0, 0) });
					pFigure.IsClosed = true;
					pFigure.IsFilled = true;
					Rectangle rectangle = new Rectangle
					{
						Width = pW,
						Height = pH,
						RadiusX = 0.5,
						RadiusY = 0.5
					};

					// A translucent white line inset by 1 unit inside the border, drawn above the
					// background.
					Rectangle margin = new Rectangle
					{
						Width = pW - 2,
						Height = pH - 2,
						Fill = null,
						StrokeThickness = 1,
						Stroke = new SolidColorBrush(Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF)),
					};
					Canvas.SetLeft(margin, 1);
					Canvas.SetTop(margin, 1);
					Panel.SetZIndex(margin, 1);
					LinearGradientBrush linearStroke = new LinearGradientBrush
					{
						StartPoint = new Point(0.5, 0.0),
						EndPoint = new Point(0.5, 1.0)
					};
					linearStroke.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0x66, 0x55, 0x7f, 0x7f) });
					linearStroke.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0x8a, 0x04, 0x23, 0x23), Offset = 1 });

					LinearGradientBrush linearFill = new LinearGradientBrush
					{
						StartPoint = new Point(0.0, 1.0),
						EndPoint = new Point(1.0, 0.0)
					};
					linearFill.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0xff, 0xff, 0xff, 0xff) });
					linearFill.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0xff, 0xd4, 0xe5, 0xe5), Offset = 0.9 });

					rectangle.Fill = linearFill;
					rectangle.Stroke = linearStroke;
					// These inserts put the background, margin and later the flip at the front of
					// the child list, so the scaled zone canvas, added first, ends up after them.
					prevWnd.Children.Insert(0, rectangle);
					prevWnd.Children.Insert(1, margin);

					prevWnd.Width = pW;
					prevWnd.Height = pH;

					//Corner flip
					PathGeometry flipGeo = new PathGeometry();
					PathFigure flipFigure = new PathFigure();
					flipGeo.Figures.Add(flipFigure);
					flipFigure.StartPoint = new Point(0, 0);
					flipFigure.Segments.Add(new LineSegment { Point = new Point(7, 7) });
					flipFigure.Segments.Add(new LineSegment { Point = new Point(0, 7) });
					flipFigure.Segments.Add(new LineSegment { Point = new Point(0, 0) });
					flipFigure.IsClosed = true;
					flipFigure.IsFilled = true;
					System.Windows.Shapes.Path flip = new System.Windows.Shapes.Path
					{
						Width = 7,
						Height = 7,
						Data = flipGeo,
					};
					flip.Fill = new SolidColorBrush(Colors.White);
					flip.Stroke = linearStroke;
					// Places the 7-unit triangle flush with the right edge, where the corner is
					// cut, above the margin.
					Canvas.SetLeft(flip, pW - 7);
					Panel.SetZIndex(flip, 2);

					prevWnd.Children.Insert(2, flip);


					prevWnd.Clip = newGeo;



					LinearGradientBrush cropMarkStroke = new LinearGradientBrush
					{
						StartPoint = new Point(1.0, 0.0),
						EndPoint = new Point(0.0, 1.0),
					};
					cropMarkStroke.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0xff, 0x99, 0xaa, 0xaa) });
					cropMarkStroke.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0xff, 0xbb, 0xcc, 0xcc), Offset = 1 });
					LinearGradientBrush cropMarkFill = new LinearGradientBrush
					{
						StartPoint = new Point(1.0, 0.0),
						EndPoint = new Point(0.0, 1.0),
					};
					cropMarkFill.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0x80, 0xaa, 0xbb, 0xbb) });
					cropMarkFill.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0x80, 0xbb, 0xcc, 0xcc), Offset = 1 });
					// Counts every zone, including back zones that are skipped, so the index
					// agrees with the zone numbering used by GetZoneLocation.
					int zoneIndex = 0;
					foreach (DbZone zone in PaperKind.GetZones())
					{
						if (zone.Side != PaperSide.Back)
						{
							int zonesPerPage = ZonesPerPage;
							for (int zoneNumber = 0; zoneNumber < zonesPerPage; zoneNumber++)
							{
								Point zoneLocation = GetZoneLocation(zoneIndex, zoneNumber);
								System.Windows.Shapes.Path cropPath = new System.Windows.Shapes.Path();
								wndClippedMargin.Children.Add(cropPath);
								cropPath.Stroke = cropMarkStroke;
								// Divided by the scale factor so the dashes appear about 0.75
								// units thick after the transform shrinks them.
								cropPath.StrokeThickness = 0.75 / factor;
								cropPath.Fill = cropMarkFill;
								cropPath.StrokeDashArray.Add(2);
								cropPath.StrokeDashArray.Add(2);
								Canvas.SetLeft(cropPath, zoneLocation.X);
								Canvas.SetTop(cropPath, zoneLocation.Y);
								Size size = zone.Size;
								// The outline is the zone size minus the bleed on both sides,
								// unless the zone has its own crop mask, which is cloned and used
								// instead.
								size.Width = size.Width - (zone.Bleed.Left + zone.Bleed.Right);
								size.Height = size.Height - (zone.Bleed.Top + zone.Bleed.Bottom);
								if (zone.CropMask != null)
									cropPath.Data = (Geometry)zone.CropMask.CloneCurrentValue();
								else
									cropPath.Data = new RectangleGeometry { Rect = new Rect(0, 0, size.Width, size.Height) };
							}
						}
						zoneIndex++;
					}
				}
				catch (Exception)
				{
					// If any step fails, a small 5 by 5 canvas is returned in place of the
					// preview.
					prevWnd.Width = 5;
					prevWnd.Height = 5;
				}

				return prevWnd;
			}
		}

	}

	//
	// This Asset class is used to represent a Record in the FileSystem.
	//
	public class FSPaperKind : Telranix.Core.Asset
	{
		/// <summary>
		/// The paper kind this asset stands for, set once in the constructor and only readable
		/// afterwards.
		/// </summary>
		private DbPaperKind _paperKind;

		public FSPaperKind(DbPaperKind paperKind)
		{
			_paperKind = paperKind;
		}

		public DbPaperKind PaperKind
		{
			get { return _paperKind; }
		}
	}

	//
	// This Asset class is used to represent a Record in the FileSystem.
	//
	public class FSPaper : Telranix.Core.Asset
	{
		/// <summary>
		/// The paper this asset stands for, set once in the constructor and only readable
		/// afterwards.
		/// </summary>
		private DbPaper _paper;

		public FSPaper(DbPaper paper)
		{
			_paper = paper;
		}

		public DbPaper Paper
		{
			get { return _paper; }
		}
	}
}
