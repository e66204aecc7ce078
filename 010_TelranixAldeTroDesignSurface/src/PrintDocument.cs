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
		public static Version CurrentVersion = new Version("1.0.0.0");

		private List<BitmapSource> _thumbnails = new List<BitmapSource>();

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

		public PrintDocument(DesignerContext designerContext, int paperKindId, bool landscape) : base(designerContext)
		{
			FileManager fileManager = designerContext.GetService(typeof(FileManager)) as FileManager;
			this.PaperKind = fileManager.GetFile<FSPaperKind>("database://paperkinds/" + paperKindId).Result.PaperKind;
			this.PaperOrientation = ((!landscape) ? PaperOrientation.Portrait : PaperOrientation.Landscape);
			this.Initialize();
		}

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
			base.RootNode = (DocumentNodeFactory.CreateInstance(typeof(RootDocumentNode)) as RootDocumentNode);
			(base.RootNode as RootDocumentNode).PaperKindId = this.PaperKind.Id;
			(base.RootNode as RootDocumentNode).IsLandscape = (this.PaperOrientation == PaperOrientation.Landscape);
			PageDocumentNode pageDocumentNode = DocumentNodeFactory.CreateInstance(typeof(PageDocumentNode)) as PageDocumentNode;
			base.RootNode.Children.Add(pageDocumentNode);
			int num = 0;
			DbZoneCollection zones = this.PaperKind.GetZones(this.PaperOrientation, false);
			bool flag = zones.Count == 3 && zones[0].Side == PaperSide.Front && zones[1].Side == PaperSide.Back && zones[2].Side == PaperSide.Front;
			bool flag2 = zones.Count >= 3;
			int num2 = 0;
			int num3 = 0;
			using (List<DbZone>.Enumerator enumerator = zones.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DbZone current = enumerator.Current;
					if (current.Side == PaperSide.Front)
					{
						num2++;
					}
					else
					{
						num3++;
					}
					ZoneDocumentNode zoneDocumentNode = DocumentNodeFactory.CreateInstance(typeof(ZoneDocumentNode)) as ZoneDocumentNode;
					pageDocumentNode.Children.Add(zoneDocumentNode);
					zoneDocumentNode.Width = current.Size.Width;
					zoneDocumentNode.Height = current.Size.Height;
					pageDocumentNode.Width = zoneDocumentNode.Width;
					pageDocumentNode.Height = zoneDocumentNode.Height;
					zoneDocumentNode.BleedArea = current.Bleed;
					zoneDocumentNode.SafeArea = current.SafeArea;
					zoneDocumentNode.IsBackSide = (current.Side == PaperSide.Back);
					if (flag)
					{
						switch (num)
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
					else if (flag2)
					{
						if (zoneDocumentNode.IsBackSide)
						{
							zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Back, num3);
						}
						else
						{
							zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Front, num2);
						}
					}
					else
					{
						zoneDocumentNode.Caption = ((current.Side == PaperSide.Front) ? StringTable.Zone_Front : StringTable.Zone_Back);
					}
					foreach (double current2 in current.HorizontalFolds)
					{
						double snapLine = current2;
						zoneDocumentNode.HorizontalSnapLines.Add(snapLine);
					}
					foreach (double current3 in current.VerticalFolds)
					{
						double snapLine2 = current3;
						zoneDocumentNode.VerticalSnapLines.Add(snapLine2);
					}
					zoneDocumentNode.CropMask = current.CropMask;
					zoneDocumentNode.BleedAreaMask = current.BleedMask;
					zoneDocumentNode.SafeAreaMask = current.SafeAreaMask;
					num++;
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
			this.EmbededImageCache.Clear();
			using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
			{
				Uri uri = PackUriHelper.CreatePartUri(new Uri("content.xml", UriKind.Relative));
				// The package lists its parts by name, image_10 before image_2; package://image_N is the Nth
				// picture of the cache, so the pictures are read in the order of their numbers.
				foreach (PackagePart current in package.GetParts().OrderBy(p => p.Uri.OriginalString.LastIndexOf('.')).ThenBy(p => p.Uri.OriginalString, StringComparer.Ordinal))
				{
					if (current.Uri == uri)
					{
						using (Stream stream2 = current.GetStream())
						{
							MemoryStream xamlStream = new MemoryStream();
							stream2.CopyTo(xamlStream);
							xamlStream.Position = 0L;
							PrintDocument.ValidateXamlTypes(xamlStream);
							xamlStream.Position = 0L;
							base.RootNode = (XamlReader.Load(xamlStream) as RootDocumentNode);
							int paperKindId = (base.RootNode as RootDocumentNode).PaperKindId;
							this.PaperKind = fileManager.GetFile<FSPaperKind>("database://paperkinds/" + paperKindId).Result.PaperKind;
							this.PaperOrientation = ((!(base.RootNode as RootDocumentNode).IsLandscape) ? PaperOrientation.Portrait : PaperOrientation.Landscape);
							int num = 0;
							DbZoneCollection zones = this.PaperKind.GetZones(this.PaperOrientation, false);
							bool flag = zones.Count == 3 && zones[0].Side == PaperSide.Front && zones[1].Side == PaperSide.Back && zones[2].Side == PaperSide.Front;
							bool flag2 = zones.Count >= 3;
							int num2 = 0;
							int num3 = 0;
							using (List<DbZone>.Enumerator enumerator2 = zones.GetEnumerator())
							{
								while (enumerator2.MoveNext())
								{
									DbZone current2 = enumerator2.Current;
									ZoneDocumentNode zoneDocumentNode = base.RootNode.Children[0].Children[num] as ZoneDocumentNode;
									zoneDocumentNode.IsBackSide = (current2.Side == PaperSide.Back);
									if (zoneDocumentNode.IsBackSide)
									{
										num3++;
									}
									else
									{
										num2++;
									}
									if (flag)
									{
										switch (num)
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
									else if (flag2)
									{
										if (zoneDocumentNode.IsBackSide)
										{
											zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Back, num3);
										}
										else
										{
											zoneDocumentNode.Caption = string.Format("{0} {1}", StringTable.Zone_Front, num2);
										}
									}
									else
									{
										zoneDocumentNode.Caption = ((current2.Side == PaperSide.Front) ? StringTable.Zone_Front : StringTable.Zone_Back);
									}
									num++;
								}
							}
						}
					}
					else if (current.Uri.OriginalString.StartsWith("/image_"))
					{
						int num4 = current.Uri.OriginalString.LastIndexOf('.');
						string value = current.Uri.OriginalString.Substring(7, num4 - 7);
						int.Parse(value);
						using (Stream stream3 = current.GetStream())
						{
							this.EmbededImageCache.Add(stream3);
						}
					}
				}
			}
		}

		private static void ValidateXamlTypes(Stream stream)
		{
			using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream, new System.Xml.XmlReaderSettings { CloseInput = false }))
			using (System.Xaml.XamlXmlReader xamlReader = new System.Xaml.XamlXmlReader(xmlReader))
			{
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
			EmbededImageCache embededImageCache = new EmbededImageCache();
			using (Package package = Package.Open(stream, FileMode.Create))
			{
				FileManager fileManager = base.DesignerContext.GetService(typeof(FileManager)) as FileManager;
				int num = -1;
				IEnumerable<ImageDocumentNode> enumerable = 
					from i in base.RootNode.GetDescendants().OfType<ImageDocumentNode>()
					where i.Path.StartsWith("file") || i.Path.StartsWith("package")
					select i;
				foreach (ImageDocumentNode current in enumerable)
				{
					FileSystemResult<FSPhoto> file = fileManager.GetFile<FSPhoto>(current.Path);
					if (!file.HasError)
					{
						string text = current.Path.Substring(current.Path.LastIndexOf('.') + 1);
						byte[] data = file.Result.GetData();
						int num2 = embededImageCache.Add(data);
						current.Path = string.Format("package{0}image_{1}.{2}", FileSystem.VolumeSeparator, num2 + 1, text);
						if (num2 > num)
						{
							num = num2;
							Uri uri = PackUriHelper.CreatePartUri(new Uri(string.Format("image_{0}.{1}", num2 + 1, text), UriKind.Relative));
							string contentType = "image/jpeg";
							switch (text)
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
							int num3 = writeableBitmap.PixelWidth * 4;
							int[] array = new int[writeableBitmap.PixelHeight * num3];
							writeableBitmap.CopyPixels(array, num3, 0);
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
			loader.LoadAsync(delegate(bool result)
			{
				callback(fixedDocument, result ? null : new Exception());
			});
		}

		public void GenerateThumbnails(Action callback)
		{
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
