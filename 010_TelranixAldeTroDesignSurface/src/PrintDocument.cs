/*
 * Models a printable document made of one page whose zones come from a paper kind looked up by id
 * and orientation. A new document builds its node tree from the paper's zones. An opened document
 * is read from a package holding content.xml and numbered image parts. SaveCore writes that
 * package back with images deduplicated and node paths rewritten to package references. The tree
 * also becomes a FixedDocument or thumbnail bitmaps, both after a FixedDocumentLoader finishes
 * loading images; thumbnails are written only by a later save.
 */
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.Documents;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.AldeTro.DesignSurface
{
	public class PrintDocument : SceneDocument
	{
		/// <summary>
		/// Stamped onto the root node on every save, just before serialization.
		/// </summary>
		public static Version CurrentVersion = new Version("1.0.0.0");

		/// <summary>
		/// Filled by GenerateThumbnails and written as thumbnail_N.jpg parts by SaveCore.
		/// </summary>
		private List<BitmapSource> _thumbnails = new List<BitmapSource>();

		/// <summary>
		/// Cleared and refilled on load and replaced on each save, so entry i corresponds to the
		/// part image_{i+1}.
		/// </summary>
		private EmbededImageCache _embededImageCache = new EmbededImageCache();

		public int LastZoneIndex
		{
			get;
			set;
		}

		public DbPaperKind PaperKind
		{
			get;
			private set;
		}

		public PaperOrientation PaperOrientation
		{
			get;
			private set;
		}

		public EmbededImageCache EmbededImageCache
		{
			get
			{
				return this._embededImageCache;
			}
			private set
			{
				this._embededImageCache = value;
			}
		}

		/// <summary>
		/// Blocks on the paper-kind lookup through the FileManager service, then builds a fresh
		/// node tree with Initialize.
		/// </summary>
		public PrintDocument(DesignerContext designerContext, int paperKindId, bool landscape) : base(designerContext)
		{
			FileManager fileManager = designerContext.GetService(typeof(FileManager)) as FileManager;
			this.PaperKind = fileManager.GetFile<FSPaperKind>("database://paperkinds/" + paperKindId).Result.PaperKind;
			this.PaperOrientation = ((!landscape) ? PaperOrientation.Portrait : PaperOrientation.Landscape);
			this.Initialize();
		}

		/// <summary>
		/// PaperKind and PaperOrientation are not set here; Load restores them from the root node
		/// it reads.
		/// </summary>
		public PrintDocument(DesignerContext designerContext, Stream stream) : base(designerContext)
		{
			FileManager fileManager = designerContext.GetService(typeof(FileManager)) as FileManager;
			this.Load(stream, fileManager);
		}

		public PrintDocument(string path, bool isReadOnly, DesignerContext designerContext) : base(path, isReadOnly, designerContext)
		{
		}

		private void Initialize()
		{
			// The root records the paper id and orientation so that Load can look the paper up
			// again.
			base.RootNode = (DocumentNodeFactory.CreateInstance(typeof(RootDocumentNode)) as RootDocumentNode);
			(base.RootNode as RootDocumentNode).PaperKindId = this.PaperKind.Id;
			(base.RootNode as RootDocumentNode).IsLandscape = (this.PaperOrientation == PaperOrientation.Landscape);
			PageDocumentNode pageDocumentNode = DocumentNodeFactory.CreateInstance(typeof(PageDocumentNode)) as PageDocumentNode;
			base.RootNode.Children.Add(pageDocumentNode);
			int zoneIndex = 0;
			DbZoneCollection zones = this.PaperKind.GetZones(this.PaperOrientation, false);
			// Three zones ordered Front, Back, Front are captioned Front, Inside, Back. Other
			// layouts of three or more zones get numbered captions, and one or two zones get a
			// plain Front or Back.
			bool isFrontInsideBack = zones.Count == 3 && zones[0].Side == PaperSide.Front && zones[1].Side == PaperSide.Back && zones[2].Side == PaperSide.Front;
			bool numberCaptions = zones.Count >= 3;
			int frontCount = 0;
			int backCount = 0;
			using (List<DbZone>.Enumerator enumerator = zones.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DbZone zone = enumerator.Current;
					if (zone.Side == PaperSide.Front)
					{
						frontCount++;
					}
					else
					{
						backCount++;
					}
					ZoneDocumentNode zoneDocumentNode = DocumentNodeFactory.CreateInstance(typeof(ZoneDocumentNode)) as ZoneDocumentNode;
					pageDocumentNode.Children.Add(zoneDocumentNode);
					zoneDocumentNode.Width = zone.Size.Width;
					zoneDocumentNode.Height = zone.Size.Height;
					// The page is resized on every pass, so it ends up the size of the last zone.
					pageDocumentNode.Width = zoneDocumentNode.Width;
					pageDocumentNode.Height = zoneDocumentNode.Height;
					zoneDocumentNode.BleedArea = zone.Bleed;
					zoneDocumentNode.SafeArea = zone.SafeArea;
					zoneDocumentNode.IsBackSide = (zone.Side == PaperSide.Back);
					if (isFrontInsideBack)
					{
						switch (zoneIndex)
						{
						case 0:
							zoneDocumentNode.Caption = StringTable.Zone_Front;
							break;
						case 1:
							zoneDocumentNode.Caption = StringTable.Zone_Inside;
							break;
						case 2:
							zoneDocumentNode.Caption = StringTable.Zone_Back;
							break;
						}
					}
					else if (numberCaptions)
					{
						// The counters already include this zone, so zones Front, Back, Front,
						// Back are captioned Front 1, Back 1, Front 2, Back 2.
						if (zoneDocumentNode.IsBackSide)
						{
							zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Back, backCount);
						}
						else
						{
							zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Front, frontCount);
						}
					}
					else
					{
						zoneDocumentNode.Caption = ((zone.Side == PaperSide.Front) ? StringTable.Zone_Front : StringTable.Zone_Back);
					}
					// The paper's fold positions become the zone's snap lines.
					foreach (double fold in zone.HorizontalFolds)
					{
						zoneDocumentNode.HorizontalSnapLines.Add(fold);
					}
					foreach (double fold in zone.VerticalFolds)
					{
						zoneDocumentNode.VerticalSnapLines.Add(fold);
					}
					zoneDocumentNode.CropMask = zone.CropMask;
					zoneDocumentNode.BleedAreaMask = zone.BleedMask;
					zoneDocumentNode.SafeAreaMask = zone.SafeAreaMask;
					zoneIndex++;
				}
			}
		}

		public override IDocumentView CreateDefaultView()
		{
			PrintViewModel viewModel = new PrintViewModel(this, base.DesignerContext);
			return new PrintView(viewModel);
		}

		public IDocumentView CreatePrintPreviewView()
		{
			PrintPreviewViewModel viewModel = new PrintPreviewViewModel(this, base.DesignerContext);
			return new PrintPreviewView(viewModel);
		}

		private void Load(Stream stream, FileManager fileManager)
		{
			// Clearing first keeps cache indexes aligned with the package's image numbers.
			this.EmbededImageCache.Clear();
			using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
			{
				Uri uri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
				// The package lists its parts by name, image_10 before image_2; package://image_N is the Nth
				// picture of the cache, so the pictures are read in the order of their numbers.
				foreach (PackagePart current in package.GetParts().OrderBy(p => p.Uri.OriginalString.LastIndexOf('.')).ThenBy(p => p.Uri.OriginalString, StringComparer.Ordinal))
				{
					// Parts are sorted by the position of their last dot, then ordinally. So
					// /image_2.png, with its dot at 8, comes before /image_10.png, with its dot at
					// 9.
					if (current.Uri == uri)
					{
						using (Stream stream2 = current.GetStream())
						{
							// The XAML is buffered so it can be read twice: first by
							// ValidateXamlTypes, then, after rewinding, by XamlReader.
							MemoryStream xamlStream = new MemoryStream();
							stream2.CopyTo(xamlStream);
							xamlStream.Position = 0L;
							PrintDocument.ValidateXamlTypes(xamlStream);
							xamlStream.Position = 0L;
							base.RootNode = (XamlReader.Load(xamlStream) as RootDocumentNode);
							// The paper kind and orientation are recovered from the root with the
							// same lookup the first constructor uses.
							int paperKindId = (base.RootNode as RootDocumentNode).PaperKindId;
							this.PaperKind = fileManager.GetFile<FSPaperKind>("database://paperkinds/" + paperKindId).Result.PaperKind;
							this.PaperOrientation = ((!(base.RootNode as RootDocumentNode).IsLandscape) ? PaperOrientation.Portrait : PaperOrientation.Landscape);
							int zoneIndex = 0;
							DbZoneCollection zones = this.PaperKind.GetZones(this.PaperOrientation, false);
							bool isFrontInsideBack = zones.Count == 3 && zones[0].Side == PaperSide.Front && zones[1].Side == PaperSide.Back && zones[2].Side == PaperSide.Front;
							bool numberCaptions = zones.Count >= 3;
							int frontCount = 0;
							int backCount = 0;
							using (List<DbZone>.Enumerator enumerator2 = zones.GetEnumerator())
							{
								while (enumerator2.MoveNext())
								{
									DbZone zone = enumerator2.Current;
									// This expects the saved page to hold at least as many zone
									// nodes as the paper has zones, in the same order. Back-side
									// flags and captions are recomputed from the paper with the
									// same rules as Initialize.
									ZoneDocumentNode zoneDocumentNode = base.RootNode.Children[0].Children[zoneIndex] as ZoneDocumentNode;
									zoneDocumentNode.IsBackSide = (zone.Side == PaperSide.Back);
									if (zoneDocumentNode.IsBackSide)
									{
										backCount++;
									}
									else
									{
										frontCount++;
									}
									if (isFrontInsideBack)
									{
										switch (zoneIndex)
										{
										case 0:
											zoneDocumentNode.Caption = StringTable.Zone_Front;
											break;
										case 1:
											zoneDocumentNode.Caption = StringTable.Zone_Inside;
											break;
										case 2:
											zoneDocumentNode.Caption = StringTable.Zone_Back;
											break;
										}
									}
									else if (numberCaptions)
									{
										if (zoneDocumentNode.IsBackSide)
										{
											zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Back, backCount);
										}
										else
										{
											zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Front, frontCount);
										}
									}
									else
									{
										zoneDocumentNode.Caption = ((zone.Side == PaperSide.Front) ? StringTable.Zone_Front : StringTable.Zone_Back);
									}
									zoneIndex++;
								}
							}
						}
					}
					else if (current.Uri.OriginalString.StartsWith("/image_"))
					{
						int dotIndex = current.Uri.OriginalString.LastIndexOf('.');
						string value = current.Uri.OriginalString.Substring(7, dotIndex - 7);
						int.Parse(value);
						using (Stream stream3 = current.GetStream())
						{
							// Image parts are appended in sorted order; because the cache
							// deduplicates, a part with bytes identical to an earlier one gets
							// that earlier index.
							this.EmbededImageCache.Add(stream3);
						}
					}
				}
			}
		}

		private static void ValidateXamlTypes(Stream stream)
		{
			// CloseInput is false so the buffered stream stays open for the second read by
			// XamlReader.
			using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream, new System.Xml.XmlReaderSettings { CloseInput = false }))
			using (System.Xaml.XamlXmlReader xamlReader = new System.Xaml.XamlXmlReader(xmlReader))
			{
				// Every object the XAML would create is checked before XamlReader.Load runs; the
				// first type rejected by IsAllowedXamlType throws InvalidDataException.
				while (xamlReader.Read())
				{
					if (xamlReader.NodeType == System.Xaml.XamlNodeType.StartObject && !PrintDocument.IsAllowedXamlType(xamlReader.Type.UnderlyingType))
					{
						throw new InvalidDataException("The document contains an unsupported element.");
					}
				}
			}
		}

		private static bool IsAllowedXamlType(Type type)
		{
			// Unresolved types are rejected. Value types, string, Version and CompositeTransform
			// pass, as does any type in a Telranix namespace or in the listed markup, media and
			// collection namespaces; everything else, for example System.Windows.Controls types,
			// is refused.
			if (type == null)
			{
				return false;
			}
			if (type.IsValueType || type == typeof(string) || type == typeof(Version) || type == typeof(CompositeTransform))
			{
				return true;
			}
			string ns = type.Namespace ?? string.Empty;
			return ns == "Telranix" || ns.StartsWith("Telranix.") || ns == "System.Windows.Markup" || ns == "System.Windows.Media" || ns == "System.Windows.Media.Effects" || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel";
		}

		protected override void SaveCore(Stream stream)
		{
			// A fresh cache means only images still referenced by the tree are stored, each
			// distinct content once.
			EmbededImageCache embededImageCache = new EmbededImageCache();
			using (Package package = Package.Open(stream, FileMode.Create))
			{
				FileManager fileManager = base.DesignerContext.GetService(typeof(FileManager)) as FileManager;
				int lastStoredIndex = -1;
				// Only paths starting with file or package are embedded; any other path is left as
				// it is.
				IEnumerable<ImageDocumentNode> enumerable = 
					from i in base.RootNode.GetDescendants().OfType<ImageDocumentNode>()
					where i.Path.StartsWith("file") || i.Path.StartsWith("package")
					select i;
				foreach (ImageDocumentNode current in enumerable)
				{
					FileSystemResult<FSPhoto> file = fileManager.GetFile<FSPhoto>(current.Path);
					// An image whose file cannot be read keeps its old path, and no part is
					// written for it.
					if (!file.HasError)
					{
						string extension = current.Path.Substring(current.Path.LastIndexOf('.') + 1);
						byte[] data = file.Result.GetData();
						int imageIndex = embededImageCache.Add(data);
						// Numbering starts at 1: cache index 0 becomes package, the volume
						// separator, then image_1 with the original extension.
						current.Path = string.Format("package{0}image_{1}.{2}", FileSystem.VolumeSeparator, imageIndex + 1, extension);
						// Add returns either an existing index or one larger than all before, so a
						// part is written only for new content. Images A, B, A yield indexes 0, 1,
						// 0 and parts image_1 and image_2, with the third node reusing image_1.
						if (imageIndex > lastStoredIndex)
						{
							lastStoredIndex = imageIndex;
							Uri uri = PackUriHelper.CreatePartUri(new Uri(string.Format("image_{0}.{1}", imageIndex + 1, extension), UriKind.Relative));
							// Any extension other than png, tiff, tif or gif is labelled
							// image/jpeg.
							string contentType = "image/jpeg";
							switch (extension)
							{
							case "png":
								contentType = "image/png";
								break;
							case "tiff":
							case "tif":
								contentType = "image/tiff";
								break;
							case "gif":
								contentType = "image/gif";
								break;
							}
							PackagePart packagePart = package.CreatePart(uri, contentType);
							using (Stream stream2 = packagePart.GetStream())
							{
								stream2.Write(data, 0, data.Length);
							}
						}
					}
				}
				// Swapped in after all images are added, so the document's cache matches the parts
				// just written.
				this.EmbededImageCache = embededImageCache;
				using (Stream stream3 = package.CreatePart(PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative)), "text/xml").GetStream())
				{
					(base.RootNode as RootDocumentNode).Version = PrintDocument.CurrentVersion;
					string s = XamlWriter.Save(base.RootNode);
					using (StreamWriter streamWriter = new StreamWriter(stream3))
					{
						streamWriter.Write(s);
					}
				}
				// Each thumbnail is re-encoded as JPEG into thumbnail_0.jpg, thumbnail_1.jpg and
				// so on. If encoding throws, that part stays empty and saving continues.
				for (int i = 0; i < this._thumbnails.Count; i++)
				{
					Uri uri2 = PackUriHelper.CreatePartUri(new Uri(string.Format("thumbnail_{0}.jpg", i), UriKind.Relative));
					PackagePart packagePart2 = package.CreatePart(uri2, "image/jpeg");
					using (Stream stream4 = packagePart2.GetStream())
					{
						try
						{
							JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
							WriteableBitmap writeableBitmap = new WriteableBitmap(BitmapFrame.Create(this._thumbnails[i]));
							int stride = writeableBitmap.PixelWidth * 4;
							int[] pixels = new int[writeableBitmap.PixelHeight * stride];
							writeableBitmap.CopyPixels(pixels, stride, 0);
							jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(writeableBitmap));
							jpegBitmapEncoder.Save(stream4);
						}
						catch (Exception)
						{
						}
					}
				}
			}
		}

		public void GenerateFixedDocumentAsync(Action<FixedDocument, Exception> callback)
		{
			FileManager fileManager = base.DesignerContext.GetService(typeof(FileManager)) as FileManager;
			FixedDocumentLoader loader = new FixedDocumentLoader(fileManager, false);
			FixedDocument fixedDocument = new FixedDocument();
			List<UIElement> zones = new List<UIElement>();
			// Each zone is converted through the loader, which gathers the images to fetch, and
			// the result is placed on its own fixed page.
			using (IEnumerator<ZoneDocumentNode> enumerator = base.RootNode.Children[0].Children.Cast<ZoneDocumentNode>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ZoneDocumentNode current = enumerator.Current;
					FrameworkElement frameworkElement = current.ConvertToUIElement(loader) as FrameworkElement;
					Thickness bleedArea = current.BleedArea;
					Canvas canvas = new Canvas
					{
						Background = Brushes.White
					};
					canvas.Children.Add(frameworkElement);
					// Shifting the element by the bleed's left and top and clipping a canvas
					// smaller by the bleed trims the bleed away. A zone 220 wide with Left 10 and
					// a bleed Width() of 20 sits at x -10 in a 200-wide canvas.
					Canvas.SetLeft(frameworkElement, -bleedArea.Left);
					Canvas.SetTop(frameworkElement, -bleedArea.Top);
					canvas.Width = frameworkElement.Width - bleedArea.Width();
					canvas.Height = frameworkElement.Height - bleedArea.Height();
					canvas.ClipToBounds = true;
					Size availableSize = new Size(canvas.Width, canvas.Height);
					// Measure, Arrange and UpdateLayout give these detached elements a layout,
					// since they are never shown in a window.
					canvas.Measure(availableSize);
					canvas.Arrange(new Rect(default(Point), availableSize));
					canvas.UpdateLayout();
					zones.Add(canvas);
					FixedPage fixedPage = new FixedPage();
					fixedPage.Children.Add(canvas);
					fixedPage.Width = canvas.Width;
					fixedPage.Height = canvas.Height;
					availableSize = new Size(fixedPage.Width, fixedPage.Height);
					fixedPage.Measure(availableSize);
					fixedPage.Arrange(new Rect(default(Point), availableSize));
					fixedPage.UpdateLayout();
					PageContent pageContent = new PageContent();
					pageContent.Child = fixedPage;
					fixedDocument.Pages.Add(pageContent);
				}
			}
			// The callback runs only after the loader finishes, and a failure is reported as a
			// plain Exception alongside the document.
			loader.LoadAsync(delegate(bool result)
			{
				callback(fixedDocument, result ? null : new Exception());
			});
		}

		public void GenerateThumbnails(Action callback)
		{
			// Old thumbnails are dropped so their indexes restart at 0 for the next save.
			this._thumbnails.Clear();
			FileManager fileManager = base.DesignerContext.GetService(typeof(FileManager)) as FileManager;
			FixedDocumentLoader loader = new FixedDocumentLoader(fileManager, true);
			List<UIElement> zones = new List<UIElement>();
			using (IEnumerator<ZoneDocumentNode> enumerator = base.RootNode.Children[0].Children.Cast<ZoneDocumentNode>().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					ZoneDocumentNode current = enumerator.Current;
					FrameworkElement frameworkElement = current.ConvertToUIElement(loader) as FrameworkElement;
					Thickness bleedArea = current.BleedArea;
					Canvas canvas = new Canvas
					{
						Background = Brushes.White
					};
					canvas.Children.Add(frameworkElement);
					Canvas.SetLeft(frameworkElement, -bleedArea.Left);
					Canvas.SetTop(frameworkElement, -bleedArea.Top);
					canvas.Width = frameworkElement.Width - bleedArea.Width();
					canvas.Height = frameworkElement.Height - bleedArea.Height();
					canvas.ClipToBounds = true;
					Size availableSize = new Size(canvas.Width, canvas.Height);
					canvas.Measure(availableSize);
					canvas.Arrange(new Rect(default(Point), availableSize));
					canvas.UpdateLayout();
					zones.Add(canvas);
				}
			}
			// Rendering waits for the loader but runs whatever its result; zones are rendered in
			// page order and the callback fires once.
			loader.LoadAsync(delegate(bool result)
			{
				for (int i = 0; i < zones.Count; i++)
				{
					this._thumbnails.Add((zones[i] as FrameworkElement).Render(2147483647));
				}
				callback.Invoke();
			});
		}
	}
}
