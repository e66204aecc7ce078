/*
 * Drives the editor's main side pane. It switches between the project, photo/clipart, text/shape
 * and print panes, fills each pane's tool or command list, and opens the matching document view.
 * Tool view models raise Opening, Closing, Closed and Opened. The handlers here try to keep a
 * single tool open, ask whether to keep or undo a tool's work, and keep the ToolManager's active
 * tool in step in both directions. Dropping lister entries onto a zone creates image, metafile or
 * rich-text nodes inside one edit transaction. New, Open and Save share pending-request fields, so
 * a "save changes first" answer saves and then resumes the new or open step from the save
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Telranix.Controls;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.Documents;
using Telranix.MediaExpert.Editor.FileTypes;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.Data.Papers;
using Telranix.AldeTro.DesignSurface;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.Tools;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Views;
using BRAVATRO.Shell.AldeTro.Models;
using BRAVATRO.Shell.AldeTro.Views;

namespace BRAVATRO.Shell.AldeTro.ViewModels
{
	/// <summary>
	/// IWeakEventListener lets this be registered with weak event managers; ReceiveWeakEvent only
	/// reports whether the sending tool view model is open.
	/// </summary>
	public class MainPaneViewModel : INotifyPropertyChanged, IWeakEventListener
	{
		private DesignerService _designerService;
		/// <summary>
		/// Pane restored when the view becomes visible again; starting as Projects means a first
		/// show without an earlier hide opens the projects pane.
		/// </summary>
		private ActivePane _lastActivePane = ActivePane.Projects;
		private FileManager _fileManager;
		/// <summary>
		/// The four library tools are created once and reused each time a pane is rebuilt, so the
		/// ToolViewModel instances change but the tools compared against ToolManager.ActiveTool
		/// stay the same.
		/// </summary>
		private CustomTool _picturesTool;
		private CustomTool _userPicturesTool;
		private CustomTool _clipartsTool;
		private CustomTool _textsTool;
		/// <summary>
		/// Shared generator for the random tilt and shift of stacked thumbnails in the drag cue.
		/// </summary>
		private Random random = new Random();

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Event handler notified when a property value changes
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		public MainPaneViewModel(DesignerService designerService, IDocumentService documentService, IViewService viewService, FileManager fileManager)
		{
			// This is a static flag on the behavior, so the setting applies to every
			// ElementDragCreateBehavior in the process, not only this pane's.
			ElementDragCreateBehavior.JumpToSelectionTool = false;
			_designerService = designerService;
			// Lets the pane's tool view models follow tool changes made through the ToolManager.
			_designerService.ToolManager.ActiveToolChanged += ToolManager_ActiveToolChanged;
			DocumentService = documentService;
			ViewService = viewService;
			// Changing and Changed are paired so the CurrentZoneChanging handler moves from the
			// outgoing PrintView to the incoming one, and only the current print view can ask this
			// pane whether a zone switch may proceed.
			viewService.ActiveViewChanging += viewService_ActiveViewChanging;
			viewService.ActiveViewChanged += viewService_ActiveViewChanged;
			_fileManager = fileManager;
			_picturesTool = designerService.CreateCustomTool(Properties.Resources.PP_Pictures, "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/images.png", ToolCategory.Custom);
			_userPicturesTool = designerService.CreateCustomTool(Properties.Resources.PP_UserPictures, "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/images.png", ToolCategory.Custom);
			_clipartsTool = designerService.CreateCustomTool(Properties.Resources.PP_Cliparts, "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/sports.png", ToolCategory.Custom);
			_textsTool = designerService.CreateCustomTool(Properties.Resources.PP_Texts, "/Telranix.AldeTro.DesignSurface;component/Images/icons-16/scripts-text.png", ToolCategory.Custom);
			// These are static events, so the static manager holds a reference to this instance
			// and the handlers run for drags anywhere in the application; each handler filters by
			// sender type.
			DragAndDropManager.DragInfoEvent += DragAndDropManager_DragInfoEvent;
			DragAndDropManager.DragQueryEvent += DragAndDropManager_DragQueryEvent;
			DragAndDropManager.DropInfoEvent += DragAndDropManager_DropInfoEvent;
			DragAndDropManager.DropQueryEvent += DragAndDropManager_DropQueryEvent;
		}

		/// <summary>
		/// Runs after the switch, so ActiveView already returns the new view here.
		/// </summary>
		private void viewService_ActiveViewChanged(object sender, ViewChangedEventArgs e)
		{
			if (ActiveView is PrintView)
			{
				((PrintView)ActiveView).CurrentZoneChanging += MainPaneViewModel_CurrentZoneChanging;
			}
		}

		/// <summary>
		/// Runs before the switch, so ActiveView still returns the outgoing view.
		/// </summary>
		private void viewService_ActiveViewChanging(object sender, ViewChangedEventArgs e)
		{
			if (ActiveView is PrintView)
			{
				((PrintView)ActiveView).CurrentZoneChanging -= MainPaneViewModel_CurrentZoneChanging;
			}
		}

		#region Document and Views Service and current object

		public IDocumentService DocumentService { get; private set; }
		public IViewService ViewService { get; private set; }

		public ToolManager ToolManager
		{
			get { return _designerService == null ? null : _designerService.ToolManager; }
		}

		public SceneView ActiveView
		{
			// Yields null whenever the service's active view is not a SceneView, including while
			// no view is open.
			get { return ViewService == null ? null : ViewService.ActiveView as SceneView; }
		}

		public SceneViewModel ActiveViewModel
		{
			get { return ActiveView == null ? null : ActiveView.ViewModel; }
		}

		public PrintDocument ActiveDocument
		{
			get { return DocumentService == null ? null : DocumentService.ActiveDocument as PrintDocument; }
		}

		/// <summary>
		/// Only PrintView and PrintPreviewView expose an artboard; any other view, or no view,
		/// yields null, which bound UI must tolerate.
		/// </summary>
		public UIElement Artboard
		{
			get
			{
				if (ActiveView is PrintView)
					return ((PrintView)ActiveView).Artboard;
				if (ActiveView is PrintPreviewView)
					return ((PrintPreviewView)ActiveView).Artboard;
				return null;
			}
		}

		/// <summary>
		/// Print settings come only from the print preview view; in edit mode this returns null.
		/// </summary>
		public PrintSettings Settings
		{
			get
			{
				if (ActiveView is PrintPreviewView)
					return ((PrintPreviewView)ActiveView).ViewModel.PrintSettings;
				return null;
			}
		}

		#endregion

		#region The current active pane

		private ActivePane _currentActivePane;
		public ActivePane CurrentActivePane
		{
			get { return _currentActivePane; }
			// Switching panes first tries to close whichever tool is open. If that close is
			// refused, for example when the user picks Cancel in the apply prompt raised from
			// tool_Closing, the pane stays as it was, and PropertyChanged is still raised so a
			// bound selector snaps back to the current pane.
			set
			{
				if (_currentActivePane != value)
				{
					var vm = GetOpenTool();
					if (vm != null)
					{
						vm.IsOpen = false;
						// IsOpen still reading true right after being set to false means a Closing
						// handler vetoed the close.
						if (vm.IsOpen)
						{
							OnPropertyChanged("CurrentActivePane");
							return;
						}
					}

					var oldValue = _currentActivePane;
					_currentActivePane = value;
					OnPropertyChanged("CurrentActivePane");
					// The field and its notification are updated before the old pane is torn down
					// and the new one is built.
					OnCurrentActivePaneChanged(oldValue, value);
				}
			}
		}

		private UIElement _activePaneView;
		/// <summary>
		/// Holds the content control shown in the pane area; the reference comparison avoids a
		/// change notice when the same instance is assigned again.
		/// </summary>
		public UIElement ActivePaneView
		{
			get { return _activePaneView; }
			set
			{
				if (!ReferenceEquals(_activePaneView, value))
				{
					_activePaneView = value;
					OnPropertyChanged("ActivePaneView");
				}
			}
		}

		/// <summary>
		/// Tear down, then build. The old pane's collection is emptied first, and every tool view
		/// model is unhooked from the four handlers and disposed, so no stale view model calls back
		/// into this class. The new pane then reloads the edit or print view and fills its own
		/// collection.
		/// </summary>
		protected virtual void OnCurrentActivePaneChanged(ActivePane oldValue, ActivePane newValue)
		{
			switch (oldValue)
			{
				case ActivePane.Projects:
					ProjectOperations.Clear();
					break;
				case ActivePane.PhotosAndCliparts:
					foreach (var v in PhotosAndCliparts)
					{
						v.Opened -= toolVM_Opened;
						v.Closed -= tool_Closed;
						v.Opening -= tool_Opening;
						v.Closing -= tool_Closing;
						v.Dispose();
					}
					PhotosAndCliparts.Clear();
					break;
				case ActivePane.TextsAndShapes:
					foreach (var v in TextsAndShapesTools)
					{
						v.Opened -= toolVM_Opened;
						v.Closed -= tool_Closed;
						v.Opening -= tool_Opening;
						v.Closing -= tool_Closing;
						v.Dispose();
					}
					TextsAndShapesTools.Clear();
					break;
				case ActivePane.None:
				case ActivePane.Print:
					break;
			}

			var tm = _designerService.ToolManager;
			var asm = GetType().Assembly;
			switch (newValue)
			{
				case ActivePane.None:
					// Hiding remembers the pane that was showing, so IsViewVisible can restore it,
					// and then closes the document view entirely.
					_lastActivePane = oldValue;
					ActivePaneView = null;
					UnloadView();
					break;

				case ActivePane.Projects:
					IsInPrintMode = false;
					ReloadView();
					// Project commands are plain routed commands with icons; the pane only binds
					// to them.
					ProjectOperations.Add(new CommandViewModel(AldeTroCommands.NewDocument, GetIconImage(UriHelper.MakePackUri("AldeTro/Images/open_paper.png", asm)), null));
					ProjectOperations.Add(new CommandViewModel(AldeTroCommands.OpenTemplate, GetIconImage(UriHelper.MakePackUri("AldeTro/Images/open_template.png", asm)), null));
					ProjectOperations.Add(new CommandViewModel(ApplicationCommands.Open, GetIconImage(UriHelper.MakePackUri("Resources/Icons/OpenIcon.png", asm)), null));
					ProjectOperations.Add(new CommandViewModel(ApplicationCommands.Save, GetIconImage(UriHelper.MakePackUri("Resources/Icons/SaveIcon.png", asm)), null));
					ProjectOperations.Add(new CommandViewModel(ApplicationCommands.SaveAs, GetIconImage(UriHelper.MakePackUri("Resources/Icons/SaveAsIcon.png", asm)), null));
					ProjectOperations.Add(new CommandViewModel(ApplicationCommands.Print, GetIconImage(UriHelper.MakePackUri("AldeTro/Images/print.png", asm)), null));
					// Each pane's content is a new view wrapped in a ScrollViewer with this object
					// as DataContext, so its bindings read ProjectOperations, PhotosAndCliparts or
					// TextsAndShapesTools from here.
					ActivePaneView = new ScrollViewer {Content = new ProjectsPane {DataContext = this}};
					break;

				case ActivePane.PhotosAndCliparts:
					IsInPrintMode = false;
					ReloadView();
					PhotosAndCliparts.Add(new ToolViewModel(_userPicturesTool, ActiveViewModel, null, new FileSystemListerDirectory(_fileManager, "file://", ImageFilter, SearchFlags.None, null, null))
						{
							Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/user_photo_library.png", asm)),
							Description = Properties.Resources.PP_Tool_UserImages_Description
						});
					PhotosAndCliparts.Add(new ToolViewModel(_picturesTool, ActiveViewModel, null, new FileSystemListerDirectory(_fileManager, "database://images", ImageFilter, SearchFlags.None, null, null))
						{
							Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/photo_library.png", asm)),
							Description = Properties.Resources.PP_Tool_Images_Description
						});
					PhotosAndCliparts.Add(new ToolViewModel(_clipartsTool, ActiveViewModel, null, new FileSystemListerDirectory(_fileManager, "database://cliparts", ClipartFilter, SearchFlags.None, null, null))
						{
							Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/cliparts_library.png", asm)),
							Description = Properties.Resources.PP_Tool_Images_Description
						});

					// First throws InvalidOperationException if no CropTool is registered with the
					// tool manager.
					PhotosAndCliparts.Add(new ToolViewModel(tm.Tools.First(t => t.GetType() == typeof(CropTool)), ActiveViewModel, null, null)
						{
							Icon = GetIconImage(UriHelper.MakePackUri("Resources/Icons/CropPageToolIcon.png", GetType().Assembly))
						});

					// Handlers are attached after all four view models are added, whereas the
					// texts pane hooks each view model as it is built.
					for (var i = 0; i < PhotosAndCliparts.Count; i++)
					{
						PhotosAndCliparts[i].Opened += toolVM_Opened;
						PhotosAndCliparts[i].Closed += tool_Closed;
						PhotosAndCliparts[i].Closing += tool_Closing;
						PhotosAndCliparts[i].Opening += tool_Opening;
					}
					ActivePaneView = new ScrollViewer { Content = new PhotosAndClipartsPane { DataContext = this } };
					break;

				case ActivePane.TextsAndShapes:
					IsInPrintMode = false;
					ReloadView();

					// The texts library tool is added first, and a text tool found later is
					// inserted at index 0. The final order is the text tool, then the library,
					// then the other shape and drawing tools in ToolManager order.
					var tvm = new ToolViewModel(_textsTool, ActiveViewModel, null, new FileSystemListerDirectory(_fileManager, "database://texts", TextFilter, SearchFlags.None, null, null))
						{
							Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/texts_library.png", GetType().Assembly)),
							Description = Properties.Resources.PP_Tool_Texts_Description
						};
					tvm.Opened += toolVM_Opened;
					tvm.Closed += tool_Closed;
					tvm.Closing += tool_Closing;
					tvm.Opening += tool_Opening;
					TextsAndShapesTools.Add(tvm);
					ActivePaneView = new ScrollViewer { Content = new TextsAndShapesPane { DataContext = this } };

					foreach (var tool in tm.Tools)
					{
						// Only shape, text and drawing tools are listed.
						if (tool.Category == ToolCategory.Shape || tool.Category == ToolCategory.Text ||
							tool.Category == ToolCategory.Drawing)
						{
							var shapeType = GetTypeFromTool(tool);
							// Tools producing 2D barcodes are not offered in this pane.
							if (shapeType == typeof(Barcode2DDocumentNode))
								continue;

							// The sample element is built from a new document node of the tool's
							// shape type and handed to the view model; tools with no known shape
							// type get null.
							SceneElement element = null;
							if (shapeType != null)
								element = ActiveViewModel.GetSceneElement(DocumentNodeFactory.CreateInstance(shapeType));

							var toolVM = new ToolViewModel(tool, ActiveViewModel, element, null);
							toolVM.Opened += toolVM_Opened;
							toolVM.Closed += tool_Closed;
							toolVM.Closing += tool_Closing;
							toolVM.Opening += tool_Opening;

							if (shapeType == typeof(RichTextDocumentNode))
								TextsAndShapesTools.Insert(0, toolVM);
							else
								TextsAndShapesTools.Add(toolVM);

							if (shapeType == typeof(RectangleDocumentNode))
							{
								toolVM.Icon = GetIconImage(UriHelper.MakePackUri("Resources/Icons/RectangleToolIcon.png", GetType().Assembly));
								toolVM.Description = Properties.Resources.PP_Tool_Rectangle_Description;
							}
							else if (shapeType == typeof(EllipseDocumentNode))
							{
								toolVM.Icon = GetIconImage(UriHelper.MakePackUri("Resources/Icons/EllipseToolIcon.png", GetType().Assembly));
								toolVM.Description = Properties.Resources.PP_Tool_Ellipse_Description;
							}
							else if (shapeType == typeof(LineDocumentNode))
							{
								toolVM.Icon = GetIconImage(UriHelper.MakePackUri("Resources/Icons/LineToolIcon.png", GetType().Assembly));
								toolVM.Description = Properties.Resources.PP_Tool_Line_Description;
							}
							else if (shapeType == typeof(PathDocumentNode))
							{
								// Pen and pencil both map to PathDocumentNode in GetTypeFromTool,
								// so the tool's own type decides the icon and description.
								if (tool is PencilTool)
								{
									toolVM.Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/pencil.png", GetType().Assembly));
									toolVM.Description = Properties.Resources.PP_Tool_Pencil_Description;
								}
								else
								{
									toolVM.Icon = GetIconImage(UriHelper.MakePackUri("Resources/Icons/CustomShapeToolIcon.png", GetType().Assembly));
									toolVM.Description = Properties.Resources.PP_Tool_Pen_Description;
								}
							}
							else if (shapeType == typeof(RichTextDocumentNode))
							{
								toolVM.Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/text.png", GetType().Assembly));
								toolVM.Description = Properties.Resources.PP_Tool_Text_Description;
							}
							else if (shapeType == typeof(PolygonDocumentNode))
							{
								toolVM.Icon = GetIconImage(UriHelper.MakePackUri("AldeTro/Images/polygon.png", GetType().Assembly));
								toolVM.Description = Properties.Resources.PP_Tool_Polygon_Description;
							}
						}
					}
					break;

				case ActivePane.Print:
					// Entering print mode swaps the editing view for a print preview through
					// OnIsInPrintModeChanged before the pane is built.
					IsInPrintMode = true;
					ReloadView();
					ActivePaneView = new ScrollViewer { Content = new PrintPane { DataContext = this } };
					break;

			}
		}

		/// <summary>
		/// Wraps a pack URI in an Image control with uniform stretch; a new control is made per
		/// call because a WPF element can have only one parent.
		/// </summary>
		private System.Windows.Controls.Image GetIconImage(Uri uri)
		{
			BitmapImage bi = new BitmapImage(uri);
			System.Windows.Controls.Image icon = new System.Windows.Controls.Image() { Source = bi, Stretch = Stretch.Uniform };
			return icon;
		}

		/// <summary>
		/// Each pattern matches a name whose last whitespace-free run ends in a listed extension.
		/// (?i) makes only the extension case-insensitive, and the match is not anchored at the
		/// start, so "my photo.JPG" matches through "photo.JPG" while "photo.jpg.bak" does not.
		/// </summary>
		public static readonly Regex ImageFilter = new Regex(@"([^\s]+(\.(?i)(jpg|jpeg|png|bmp|tif|tiff|gif))$)");
		public static readonly Regex ClipartFilter = new Regex(@"([^\s]+(\.(?i)(xaml))$)");
		public static readonly Regex TextFilter = new Regex(@"([^\s]+(\.(?i)(txt))$)");
		public static readonly Regex TemplateFilter = new Regex(@"([^\s]+(\.(?i)(pptx))$)");
		/// <summary>
		/// Paper-kind files carry a numeric id as their base name, which Open(string) parses.
		/// </summary>
		public static readonly Regex PaperKindFilter = new Regex(@"([^\s]+(\.(?i)(pk|pkl|pkp))$)");
		/// <summary>
		/// Union of the image, clipart and text extensions; it decides which dragged entries get a
		/// thumbnail in the drag cue.
		/// </summary>
		public static readonly Regex SupportedTypes = new Regex(@"([^\s]+(\.(?i)(jpg|jpeg|png|bmp|tif|tiff|gif|xaml|txt))$)");

		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="propertyName">Name of the property value that changed</param>
		private void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// These collections are readonly and are only cleared and refilled, never replaced, so
		/// bindings to them stay valid across pane switches.
		/// </summary>
		private readonly ObservableCollection<ToolViewModel> _textsAndShapesTools = new ObservableCollection<ToolViewModel>();
		private readonly ObservableCollection<ToolViewModel> _photosAndCliparts = new ObservableCollection<ToolViewModel>();
		private readonly ObservableCollection<CommandViewModel> _projectOperations = new ObservableCollection<CommandViewModel>();

		/// <summary>
		/// Places a project item's bitmap as a new image in the current insertion zone, fitted into
		/// a 200 by 200 box centred on the given point, all in one edit transaction.
		/// </summary>
		public void DoInsert(BRAVATRO.Shell.Browser.ProjectItem item, Point point)
		{
			string file = item.GetFullBitmapSourceFilename(FileTypesService.Current.GetFileTypeFromFilename(item.Filename));
			string path = "file://" + file.Replace(Path.DirectorySeparatorChar, FileSystem.DirectorySeparator);

			using (var trans = ActiveViewModel.Document.CreateEditTransaction(Properties.Resources.PP_DropObjects))
			{
				ZoneElement selected = ActiveViewModel.ActiveSceneInsertionPoint as ZoneElement;
				ImageElement image = ((SceneElement)selected).ViewModel.CreateSceneNode((SceneElement)selected, typeof(ImageDocumentNode)) as ImageElement;
				int width = 200, height = 200;
				// TryGetPixelSize supplies the natural size used for the aspect ratio. On failure,
				// a 200-pixel thumbnail sets a provisional size, which the fitted bounds below
				// then overwrite.
				if (!BitmapHelper.TryGetPixelSize(new Uri(file), out width, out height)) {
					var thumbnail = BitmapHelper.GetThumbnail(new Uri(file), 200);
					if (thumbnail != null) {
						image.Width = thumbnail.PixelWidth;
						image.Height = thumbnail.PixelHeight;
					} else {
						image.Width = 200;
						image.Height = 200;
					}
				}
				// Example: a drop at (300, 250) gives the box (200, 150, 200, 200). A 400 by 200
				// image scaled with Uniform becomes 200 by 100 inside it, and the returned X and Y
				// become the translation.
				Rect dropZone = new Rect(point.X - 100, point.Y - 100, 200, 200);
				Rect imageExpandedBounds = BitmapHelper.GetStretchedBounds(dropZone, new Rect(0, 0, width, height), Stretch.Uniform);
				image.Width = imageExpandedBounds.Width;
				image.Height = imageExpandedBounds.Height;
				image.TranslateX = imageExpandedBounds.X;
				image.TranslateY = imageExpandedBounds.Y;
				image.Path = path;

				trans.Commit();
			}
		}

		/// <summary>
		/// Allows a drop only on an item whose header is a ZoneElement marked as a drop target; the
		/// result is reset to false first, so every other sender refuses.
		/// </summary>
		private void DragAndDropManager_DropQueryEvent(object sender, DragDropQueryEventArgs e)
		{
			e.QueryResult = false;

			HeaderedItemsControl item = sender as HeaderedItemsControl;
			if (item != null)
			{
				SceneElement element = item.Header as SceneElement;
				if (element != null && element.IsDropTarget && element is ZoneElement)
				{
					e.QueryResult = true;
				}
			}
		}

		/// <summary>
		/// Creates one node per dropped entry: image files become ImageElement, cliparts become
		/// MetafileElement, and .txt entries become RichTextElement bound to database text fields.
		/// Other entries are skipped without advancing the offset.
		/// </summary>
		private void DragAndDropManager_DropInfoEvent(object sender, DragDropEventArgs e)
		{
			if (e.Options.Status == DragStatus.DropFromLocal)
			{
				Size thumbnailSize = new Size(200, 200);
				// The cursor point is converted from root-visual coordinates to the destination's,
				// then moved up and left by half the 200-pixel box so the first item is centred
				// under the cursor.
				var p = DragAndDropManager.RootVisual.TransformToVisual(e.Options.Destination).Transform(e.Options.CurrentDragPoint);
				p.X -= thumbnailSize.Width * 0.5;
				p.Y -= thumbnailSize.Height * 0.5;

				HeaderedItemsControl item = sender as HeaderedItemsControl;
				if (item != null)
				{
					ZoneElement frame = item.Header as ZoneElement;
					if (frame != null)
					{
						var newItems = new List<SceneElement>();
						// Cascades several drops: each placed item shifts the next box 20 pixels
						// right and down (200 * 0.1), so the third item starts 40 pixels from the
						// first.
						int insertOffset = 0;
						using (var trans = ActiveViewModel.Document.CreateEditTransaction(Properties.Resources.PP_DropObjects))
						{
							// The data object is the SelectedItems list stored by DragInfoEvent,
							// so entries arrive in selection order.
							var items = e.Options.DataObject as System.Collections.IList;
							if (items != null && items.Count > 0)
							{
								foreach (var data in items)
								{
									FileSystemListerEntry f = data as FileSystemListerEntry;
									if (f != null)
									{
										if (f.Path.IsImage())
										{
											Rect dropZone = new Rect(new Point(p.X + insertOffset * thumbnailSize.Width * 0.1, p.Y + insertOffset * thumbnailSize.Height * 0.1), thumbnailSize);
											double width = 200, height = 200;
											// Entries with no known width fall back to a 200 by
											// 200 square, which fills the drop box.
											if (f.Width > 0)
											{
												width = f.Width;
												height = f.Height;
											}
											ImageElement image = ((SceneElement)frame).ViewModel.CreateSceneNode((SceneElement)frame, typeof(ImageDocumentNode)) as ImageElement;
											newItems.Add(image);
											if (image != null)
											{
												Rect imageExpandedBounds = BitmapHelper.GetStretchedBounds(dropZone, new Rect(0, 0, width, height), Stretch.Uniform);
												image.Width = imageExpandedBounds.Width;
												image.Height = imageExpandedBounds.Height;
												image.TranslateX = imageExpandedBounds.X;
												image.TranslateY = imageExpandedBounds.Y;
												image.Path = f.Path;
												image.Copyright = f.Copyright;
											}
											insertOffset++;
										}
										else if (f.Path.IsClipart())
										{
											Rect dropZone = new Rect(new Point(p.X + insertOffset * thumbnailSize.Width * 0.1, p.Y + insertOffset * thumbnailSize.Height * 0.1), thumbnailSize);
											double width = 200, height = 200;
											if (f.Width > 0)
											{
												width = f.Width;
												height = f.Height;
											}
											MetafileElement image = ((SceneElement)frame).ViewModel.CreateSceneNode((SceneElement)frame, typeof(MetafileDocumentNode)) as MetafileElement;
											newItems.Add(image);
											if (image != null)
											{
												Rect imageExpandedBounds = BitmapHelper.GetStretchedBounds(dropZone, new Rect(0, 0, width, height), Stretch.Uniform);
												image.Width = imageExpandedBounds.Width;
												image.Height = imageExpandedBounds.Height;
												image.TranslateX = imageExpandedBounds.X;
												image.TranslateY = imageExpandedBounds.Y;
												image.Path = f.Path;
											}
											insertOffset++;
										}
										else if (f.Path.EndsWith(".txt"))
										{
											Rect dropZone = new Rect(new Point(p.X + insertOffset * thumbnailSize.Width * 0.1, p.Y + insertOffset * thumbnailSize.Height * 0.1), thumbnailSize);
											TextBlock block = new TextBlock();
											block.Text = f.Copyright;
											bool addTitle = true;
											// A leading newline marks text with no title line. The
											// title field is then not added, and the first two
											// characters, the length of the Windows newline, are
											// removed before measuring.
											if (block.Text.StartsWith(Environment.NewLine))
											{
												addTitle = false;
												block.Text = block.Text.Substring(2);
											}
											// Measuring at 190 pixels wide with unbounded height
											// wraps the text; 10 pixels are added back to the
											// width, so a full-width block is 200 wide before it
											// is fitted into the drop box.
											block.Measure(new Size(190, Double.PositiveInfinity));

											double width = block.DesiredSize.Width + 10, height = block.DesiredSize.Height;
											RichTextElement richText = ((SceneElement)frame).ViewModel.CreateSceneNode((SceneElement)frame, typeof(RichTextDocumentNode)) as RichTextElement;
											newItems.Add(richText);
											if (richText != null)
											{
												Rect textExpandedBounds = BitmapHelper.GetStretchedBounds(dropZone, new Rect(0, 0, width, height), Stretch.Uniform);
												richText.Width = textExpandedBounds.Width;
												richText.Height = textExpandedBounds.Height;
												richText.TranslateX = textExpandedBounds.X;
												richText.TranslateY = textExpandedBounds.Y;
												if (addTitle)
												{
													richText.AddTextField(new DbTextField { Path = f.Path, IsTitle = true });
												}
												// The body field always follows the optional title
												// field, and both point at the same path.
												richText.AddTextField(new DbTextField { Path = f.Path, IsTitle = false });
											}

											insertOffset++;
										}
									}
								}
							}
							// The last created node becomes the primary selection.
							if (newItems.Count > 0)
							{
								ActiveViewModel.ElementSelectionSet.SetSelection(newItems, newItems[newItems.Count - 1]);
							}
							trans.Commit();
						}
					}
				}
			}
		}

		/// <summary>
		/// A drag may start from a list item only while its ListBox has at least one selected item.
		/// </summary>
		private void DragAndDropManager_DragQueryEvent(object sender, DragDropQueryEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if (item != null)
			{
				ListBox lister = item.ParentOfKind(typeof(ListBox)) as ListBox;
				e.QueryResult = false;
				e.QueryResult = lister.SelectedItems.Count > 0;
			}
		}

		/// <summary>
		/// Builds the drag cue and payload when a local drag starts on a selected item; the payload
		/// is the whole selection, so dragging one selected item carries all of them.
		/// </summary>
		private void DragAndDropManager_DragInfoEvent(object sender, DragDropEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if (item != null)
			{
				ListBox lister = item.ParentOfKind(typeof(ListBox)) as ListBox;
				if (e.Options.Status == DragStatus.DragFromLocal && lister.SelectedItems.Contains(item.Content))
				{
					int thumbnailSize = 100;
					var dragCue = new Grid { Width = thumbnailSize, Height = thumbnailSize, SnapsToDevicePixels = true };

					double angle = 30;
					const int maxThumbnailCount = 5;
					// Only non-directory entries with a supported extension get thumbnails, and
					// the badge below counts these entries, not the full selection.
					var entries = (from self in lister.SelectedItems.OfType<FileSystemListerEntry>() where !self.IsDirectory && SupportedTypes.IsMatch(self.Name) select self).ToList();
					// With 4 entries, indices 0 to 3 are drawn, and index 3, the last, is added
					// last so it sits on top unrotated.
					for (int i = Math.Max(0, entries.Count - maxThumbnailCount); i < entries.Count; i++)
					{
						var image = new System.Windows.Controls.Image
							{
								Stretch = Stretch.Uniform, 
								Source = entries[i].GetThumbnail(thumbnailSize), 
								Width = dragCue.Width, 
								Height = dragCue.Height
							};
						if (i != entries.Count - 1)
						{
							image.RenderTransformOrigin = new Point(0.5, 0.5);
							// Each of r1, r2 and r3 lies in [-1, 1), giving a tilt of up to 30
							// degrees and a shift of up to 10 pixels either way.
							var r1 = (random.NextDouble() - 0.5) * 2;
							var r2 = (random.NextDouble() - 0.5) * 2;
							var r3 = (random.NextDouble() - 0.5) * 2;
							var group = new TransformGroup();
							group.Children.Add(new TranslateTransform(r2 * 10, r3 * 10));
							group.Children.Add(new RotateTransform(r1 * angle));
							image.RenderTransform = group;
						}
						dragCue.Children.Add(image);
						if (i == maxThumbnailCount)
							break;
					}
					// The yellow count badge appears only when more than one thumbnail was drawn.
					if (dragCue.Children.Count > 1)
					{
						var totalCountBorder = new Border
							{
								BorderThickness = new Thickness(1),
								BorderBrush = Brushes.Black,
								Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 174)),
								HorizontalAlignment = HorizontalAlignment.Right,
								VerticalAlignment = VerticalAlignment.Bottom
							};
						var totalCountText = new TextBlock
							{
								Text = entries.Count.ToString(),
								Margin = new Thickness(4, 0, 4, 0)
							};
						totalCountBorder.Child = totalCountText;
						dragCue.Children.Add(totalCountBorder);
					}
					dragCue.Effect = new DropShadowEffect { Opacity = 0.5 };
					e.Options.DragCue = dragCue;
					// DropInfoEvent reads this back as an IList of FileSystemListerEntry.
					e.Options.DataObject = lister.SelectedItems;
				}
			}
		}

		/// <summary>
		/// Maps a tool to the document node type it creates. A ShapeTool reports its own type, text
		/// tools create rich text, pen and pencil create paths, and any other tool gives null.
		/// </summary>
		public System.Type GetTypeFromTool(Tool tool)
		{
			Type shapeType = null;
			if (tool is ShapeTool)
			{
				shapeType = ((ShapeTool)tool).ShapeType;
			}
			else if (tool is TextTool)
			{
				shapeType = typeof(RichTextDocumentNode);
			}
			else if (tool is PenTool || tool is PencilTool)
			{
				shapeType = typeof(PathDocumentNode);
			}
			return shapeType;
		}

		/// <summary>
		/// Opens a view only when none is active: the default view in edit mode or a print preview
		/// in print mode. It reattaches CurrentZoneChanging for a PrintView and announces every
		/// view-derived property.
		/// </summary>
		private void ReloadView()
		{
			if (ActiveView == null)
			{
				if (IsInPrintMode && ActiveView is PrintPreviewView) return;
				if (!IsInPrintMode && ActiveView is PrintView) return;

				IDocumentView view = IsInPrintMode ? ActiveDocument.CreatePrintPreviewView() : ActiveDocument.CreateDefaultView();
				ViewService.OpenView(view);
				ViewService.ActiveView = view;
				if (view is PrintView)
				{
					((PrintView)view).CurrentZoneChanging += MainPaneViewModel_CurrentZoneChanging;
				}
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");
				OnPropertyChanged("ActiveViewModel");
				OnPropertyChanged("Settings");
			}
		}

		/// <summary>
		/// Detaches the zone handler before closing, so a closed PrintView no longer calls back,
		/// then announces the view-derived properties.
		/// </summary>
		private void UnloadView()
		{
			if (ActiveView != null)
			{
				if (ActiveView is PrintView)
				{
					((PrintView)ActiveView).CurrentZoneChanging -= MainPaneViewModel_CurrentZoneChanging;
				}

				ViewService.CloseView(ActiveView, false);
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");
				OnPropertyChanged("ActiveViewModel");
				OnPropertyChanged("Settings");
			}
		}

		/// <summary>
		/// Opens or closes a document view to match visibility, choosing print preview or default
		/// view by IsInPrintMode; it does nothing without an active document.
		/// </summary>
		protected virtual void OnIsViewVisibleChanged(bool oldValue, bool newValue)
		{
			if (ActiveDocument != null)
			{
				if (newValue)
				{
					IDocumentView view = IsInPrintMode ? ActiveDocument.CreatePrintPreviewView() : ActiveDocument.CreateDefaultView();
					ViewService.OpenView(view);
					ViewService.ActiveView = view;
					OnPropertyChanged("ActiveView");
					OnPropertyChanged("Artboard");
				}
				else
				{
					var view = ActiveView;
					ViewService.CloseView(view, false);
					OnPropertyChanged("ActiveView");
					OnPropertyChanged("Artboard");
				}
			}
		}

		#endregion

		#region The observable collection of tools

		/// <summary>
		/// Mirrors the tool manager into the view models: only the view model wrapping the active
		/// tool is marked open. _ignoreClose is raised around each forced close so tool_Closed does
		/// not switch back to the selection tool during this change.
		/// </summary>
		private void ToolManager_ActiveToolChanged(object sender, ToolEventArgs e)
		{
			Tool activeTool = _designerService.ToolManager.ActiveTool;
			foreach (ToolViewModel toolVM in TextsAndShapesTools)
			{
				if (!ReferenceEquals(toolVM.Tool, activeTool))
				{
					_ignoreClose = true;
					toolVM.IsOpen = false;
					_ignoreClose = false;
				}
				else
				{
					toolVM.IsOpen = true;
				}
			}
			foreach (ToolViewModel toolVM in PhotosAndCliparts)
			{
				if (!ReferenceEquals(toolVM.Tool, activeTool))
				{
                    _ignoreClose = true;
					toolVM.IsOpen = false;
					_ignoreClose = false;
				}
				else
				{
					toolVM.IsOpen = true;
				}
			}
		}

		/// <summary>
		/// Returns true only when the close must be cancelled. The prompt appears only if the
		/// active tool is not a selection tool and the tool recorded undo units. Yes keeps the
		/// work, No undoes UndoUnitToRemove steps, and any other answer cancels.
		/// </summary>
		private bool ApplyOrCancel(ToolViewModel openedTool)
		{
			if (!(_designerService.ToolManager.ActiveTool is SelectionTool) && openedTool != null && openedTool.UndoUnitToRemove > 0)
			{
				string msg = string.Format(Properties.Resources.PP_ApplyOrCancel, openedTool.Tool.Caption);
				MessageBoxResult result = MessageDialog.Show(msg, Application.Current.MainWindow.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.OK);
				switch (result)
				{
					case MessageBoxResult.No:
						if (openedTool != null)
						{
							int numToRemove = openedTool.UndoUnitToRemove;
							// Steps beyond what the document can undo are skipped; for example, 3
							// units requested with only 2 available undoes 2.
							for (int i = 0; i < numToRemove; i++)
							{
								if (ActiveDocument.CanUndo)
								{
									ActiveDocument.Undo(null);
								}
							}
						}
						break;
					case MessageBoxResult.Yes:
						break;
					default:
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Texts-and-shapes tools are searched before photo tools. Only one of the two collections
		/// holds items at a time, because OnCurrentActivePaneChanged clears the old pane's list.
		/// </summary>
		private ToolViewModel GetOpenTool()
		{
			foreach (ToolViewModel vm in TextsAndShapesTools)
			{
				if (vm.IsOpen)
					return vm;
			}
			foreach (ToolViewModel vm in PhotosAndCliparts)
			{
				if (vm.IsOpen)
					return vm;
			}
			return null;
		}

		/// <summary>
		/// Lets a PrintView veto a zone switch: the open tool is closed first, and if that close is
		/// refused, the zone change is cancelled.
		/// </summary>
		private void MainPaneViewModel_CurrentZoneChanging(object sender, CancelEventArgs e)
		{
			ToolViewModel vm = GetOpenTool();
			if (vm != null)
			{
				vm.IsOpen = false;
				if (vm.IsOpen)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Collection of tools
		/// </summary>
		public ObservableCollection<ToolViewModel> TextsAndShapesTools
		{
			get { return _textsAndShapesTools; }
		}

		/// <summary>
		/// True only while ToolManager_ActiveToolChanged is closing tool view models itself.
		/// </summary>
		private bool _ignoreClose;

		/// <summary>
		/// Opening a tool first closes any other open one; if the user cancels that close, the new
		/// tool's opening is cancelled too.
		/// </summary>
		private void tool_Opening(object sender, CancelEventArgs e)
		{
			ToolViewModel openingToolViewModel = (ToolViewModel)sender;
			ToolViewModel vm = GetOpenTool();
			if (vm != null)
			{
				vm.IsOpen = false;
				if (vm.IsOpen)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Only tools that recorded undo units can block their own close; cancelling the prompt
		/// keeps the tool open.
		/// </summary>
		private void tool_Closing(object sender, CancelEventArgs e)
		{
			ToolViewModel toolViewModel = (ToolViewModel)sender;
			if (toolViewModel.UndoUnitToRemove > 0)
			{
				bool cancel = ApplyOrCancel(toolViewModel);
				if (cancel)
				{
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// A tool closed by the user hands control back to the last selection tool.
		/// </summary>
		private void tool_Closed(object sender, EventArgs e)
		{
			if (!_ignoreClose)
				_designerService.ToolManager.ActiveTool = _designerService.ToolManager.LastSelectionTool;
		}

		/// <summary>
		/// Activating the tool raises ActiveToolChanged, which marks every other view model closed.
		/// </summary>
		private void toolVM_Opened(object sender, EventArgs e)
		{
			ToolViewModel toolViewModel = (ToolViewModel)sender;
			_designerService.ToolManager.ActiveTool = toolViewModel.Tool;
		}

		public ObservableCollection<ToolViewModel> PhotosAndCliparts
		{
			get { return _photosAndCliparts; }
		}

		public ObservableCollection<CommandViewModel> ProjectOperations
		{
			get { return _projectOperations; }
		}
		#endregion

		#region IWeakListener Members

		/// <summary>
		/// A false return tells the weak event manager the event was not handled; a sender other
		/// than ToolViewModel makes the cast throw.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			ToolViewModel toolViewModel = (ToolViewModel)sender;

			if (!toolViewModel.IsOpen)
			{
				return false;
			}

			return true;
		}

		#endregion

		#region IsViewvisible

		private bool _isViewVisible;
		/// <summary>
		/// Hiding stores the current pane and switches to None, which unloads the view; showing
		/// switches back to the stored pane, rebuilding it and its view.
		/// </summary>
		public bool IsViewVisible
		{
			get
			{
				return _isViewVisible;
			}
			set
			{
				if (_isViewVisible != value)
				{
					_isViewVisible = value;
					OnPropertyChanged("IsViewVisible");

					if (_isViewVisible)
					{
						CurrentActivePane = _lastActivePane;
					}
					else
					{
						_lastActivePane = CurrentActivePane;
						CurrentActivePane = ActivePane.None;
					}
				}
			}
		}
		#endregion

		#region Open and Save
		/// <summary>
		/// Replaces the active document with one read from the stream. A dirty document triggers a
		/// prompt: Cancel aborts, Yes defers this open until the save finishes, and No discards the
		/// changes. Errors from loading and view setup are shown in a dialog instead of
		/// propagating.
		/// </summary>
		internal void Open(Stream stream, string filename)
		{
			try
			{
				if (ActiveDocument.IsDirty)
				{
					var msg = string.Format(Properties.Resources.PP_DoYouWantToSaveChanges, ActiveDocument.Caption);
					var result = MessageDialog.Show(msg, Application.Current.MainWindow.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.OK);
					if (result == MessageBoxResult.Cancel)
						return;
					if (result == MessageBoxResult.Yes)
					{
						SaveAndOpen(stream, filename);
						return;
					}
				}

				// The new document is loaded before the current one is closed, so a stream that
				// fails to load leaves the current document open.
				var doc = _designerService.LoadDocument(stream);
				DocumentService.CloseDocument(ActiveDocument);
				DocumentService.OpenDocument(doc);
				DocumentService.ActiveDocument = doc;
				// A null filename leaves the loaded document's path untouched; copies and
				// converted templates take this route.
				if (filename != null)
				{
					ActiveDocument.Path = filename;
				}
				var view = ActiveDocument.CreateDefaultView();
				ViewService.OpenView(view);
				ViewService.ActiveView = view;
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("ActiveViewModel");
				OnPropertyChanged("ActiveDocument");
				OnPropertyChanged("Artboard");
			}
			catch (Exception e)
			{
				MessageDialog.Show(e.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
			}
		}

		/// <summary>
		/// An empty path first opens a file dialog; cancelling it leaves the path empty and nothing
		/// happens. Paper-kind files create a new document, templates are downloaded and converted,
		/// and any other path is read from disk.
		/// </summary>
		public void Open(string path, bool copy = false)
		{
			if (string.IsNullOrEmpty(path))
			{
				var dialog = new System.Windows.Forms.OpenFileDialog { Filter = Properties.Resources.PP_DocumentFilter };
				if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					path = dialog.FileName;
				}
			}
			if (!string.IsNullOrEmpty(path))
			{
				if (PaperKindFilter.IsMatch(path))
				{
					// Example: ".../12.pkl" sets start just after the last separator and end at
					// the last dot, so the id is 12 and New receives landscape true; ".pk" and
					// ".pkp" pass false. A non-numeric base name makes Int32.Parse throw
					// FormatException.
					int start = path.LastIndexOf(FileSystem.DirectorySeparator) + 1;
					int end = path.LastIndexOf(".");
					int paperKindId = Int32.Parse(path.Substring(start, end - start));

					New(paperKindId, path.EndsWith(".pkl"));
				}
				else if (TemplateFilter.IsMatch(path))
				{
					// The template chain is asynchronous: fetch the file entry, then its bytes,
					// then convert them; OnConvertTemplateCompleted finally opens the result with
					// no filename.
					Action<FileSystemResult<FSTemplate>> callback = delegate(FileSystemResult<FSTemplate> result)
					{
						if (result.Error == null)
						{
							var template = result.Result;
							template.GetDataAsync(res =>
								{
									if (res.Error == null)
									{
										using (var stream = new MemoryStream(res.Result))
										{
											var converter = new Converters.TemplateConverter();
											converter.ConvertAsync(_fileManager, stream, false, OnConvertTemplateCompleted);
										}
									}
									else
									{
										var we = res.Error as WebException;
										if (we != null)
										{
											// A name-resolution failure with no internet reachable
											// offers a retry. The check targets the content server
											// host with a 3000 ms limit, and OK calls Open again
											// with the same arguments, repeating the whole
											// download.
											if (we.Status == WebExceptionStatus.NameResolutionFailure)
											{
												if (!InternetHelper.IsConnectedToInternet(new Uri(Telranix.Core.Properties.Settings.Default.ContentUrl).Host, 3000))
												{
													if (MessageDialog.Show(Properties.Resources.PP_Connection_Disconnected,
																Application.Current.MainWindow.Title,
																MessageBoxButton.OKCancel, MessageBoxImage.None,
																MessageBoxResult.OK) == MessageBoxResult.OK)
													{
														Open(path, copy);
													}
													return;
												}
											}
										}
										// All other errors, including name failures while the host
										// is reachable, show the exception message.
										MessageDialog.Show(res.Error.Message, "", MessageBoxButton.OK,
														   MessageBoxImage.None, MessageBoxResult.OK);
									}
								});
						}
					};
					_fileManager.GetFileAsync(path, callback);
				}
				else
				{
					// The file is opened read-only; copy passes a null filename so the document
					// does not take this file's path.
					using (var file = new FileStream(path, FileMode.Open, FileAccess.Read))
						Open(file, copy ? null : path);
				}
			}
		}

		private bool _isDownloading;
		/// <summary>
		/// IsDownloading and DownloadProgress raise change notices only on real changes, through
		/// overridable hooks.
		/// </summary>
		public bool IsDownloading
		{
			get
			{
				return _isDownloading;
			}
			set
			{
				if (_isDownloading != value)
				{
					var oldValue = _isDownloading;
					_isDownloading = value;
					OnIsDownloadingChanged(oldValue, value);
				}
			}
		}

		protected virtual void OnIsDownloadingChanged(bool oldValue, bool newValue)
		{
			OnPropertyChanged("IsDownloading");
		}

		private int _downloadProgress;
		public int DownloadProgress
		{
			get
			{
				return _downloadProgress;
			}
			set
			{
				if (_downloadProgress != value)
				{
					var oldValue = _downloadProgress;
					_downloadProgress = value;
					OnDownloadProgressChanged(oldValue, value);
				}
			}
		}

		protected virtual void OnDownloadProgressChanged(int oldValue, int newValue)
		{
			OnPropertyChanged("DownloadProgress");
		}

		/// <summary>
		/// Converted template bytes are opened like an unsaved document, with no path.
		/// </summary>
		private void OnConvertTemplateCompleted(byte[] data)
		{
			using (var stream = new MemoryStream(data))
			{
				Open(stream, null);
			}
		}

		/// <summary>
		/// Save-then-continue requests wait in these fields and are run by Save's completion
		/// callback once the document is written. A set new-request flag or a non-null stream
		/// marks a request as pending.
		/// </summary>
		private int _saveAndNewPaperKindId;
		private bool _saveAndNewPending;
		private bool _saveAndNewLandscape;
		private Stream _saveAndOpenStream;
		private string _saveAndOpenFilename;

		/// <summary>
		/// Records the pending open and saves to the current path; Save's completion callback
		/// performs the open.
		/// </summary>
		private void SaveAndOpen(Stream stream, string filename)
		{
			_saveAndOpenStream = stream;
			_saveAndOpenFilename = filename;
			Save(ActiveDocument.Path, false);
		}

		/// <summary>
		/// Same pattern for New. A separate flag is needed because paperKindId 0 is itself a valid
		/// request meaning "reuse the current paper".
		/// </summary>
		private void SaveAndNew(int paperKindId, bool landscape)
		{
			_saveAndNewPaperKindId = paperKindId;
			_saveAndNewPending = true;
			_saveAndNewLandscape = landscape;
			Save(ActiveDocument.Path, false);
		}

		/// <summary>
		/// Creates a document after the same save prompt as Open. Passing 0 for paperKindId copies
		/// the active document's paper kind and orientation, and the landscape argument is then
		/// ignored.
		/// </summary>
		public void New(int paperKindId = 0, bool landscape = false)
		{
			if (ActiveDocument.IsDirty)
			{
				var msg = string.Format(Properties.Resources.PP_DoYouWantToSaveChanges, ActiveDocument.Caption);
				var result = MessageDialog.Show(msg, Application.Current.MainWindow.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.OK);
				if (result == MessageBoxResult.Cancel)
					return;
				if (result == MessageBoxResult.Yes)
				{
					SaveAndNew(paperKindId, landscape);
					return;
				}
			}
			IDocument doc = null;
			if (paperKindId != 0)
				doc = _designerService.CreateDocument(paperKindId, landscape);
			else
				doc = _designerService.CreateDocument(ActiveDocument.PaperKind.Id, ActiveDocument.PaperOrientation == PaperOrientation.Landscape);
			// The old document is closed before the new one is opened and activated, and a default
			// edit view is then opened for it.
			DocumentService.CloseDocument(ActiveDocument);
			DocumentService.OpenDocument(doc);
			DocumentService.ActiveDocument = doc;
			var view = ActiveDocument.CreateDefaultView();
			ViewService.OpenView(view);
			ViewService.ActiveView = view;			
			OnPropertyChanged("ActiveView");
			OnPropertyChanged("ActiveViewModel");
			OnPropertyChanged("ActiveDocument");
			OnPropertyChanged("Artboard");
		}

		/// <summary>
		/// Saves in place when not doing Save As and the path names an existing file; otherwise it
		/// asks for a file. Thumbnails are generated first and the save runs in their callback, so
		/// a pending New or Open from SaveAndNew or SaveAndOpen runs only after the write.
		/// </summary>
		public void Save(string path, bool saveAs = false)
		{
			if (!saveAs && !string.IsNullOrEmpty(path) && File.Exists(path))
			{
				ActiveDocument.GenerateThumbnails(() =>
				{
					ActiveDocument.Save();
					// A pending New takes priority over a pending Open when both are set.
					if (_saveAndNewPending)
					{
						New(_saveAndNewPaperKindId, _saveAndNewLandscape);
						_saveAndNewPaperKindId = 0;
						_saveAndNewPending = false;
					}
					else if (_saveAndOpenStream != null)
					{
						Open(_saveAndOpenStream, _saveAndOpenFilename);
						_saveAndOpenStream = null;
					}
				});
			}
			else
			{
				var dlg = new System.Windows.Forms.SaveFileDialog { Filter = Properties.Resources.PP_DocumentFilter };
				if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					ActiveDocument.GenerateThumbnails(() =>
					{
						ActiveDocument.Path = dlg.FileName;
						ActiveDocument.Save();
						if (_saveAndNewPending)
						{
							New(_saveAndNewPaperKindId, _saveAndNewLandscape);
							_saveAndNewPaperKindId = 0;
							_saveAndNewPending = false;
						}
						else if (_saveAndOpenStream != null)
						{
							Open(_saveAndOpenStream, _saveAndOpenFilename);
							_saveAndOpenStream = null;
						}
					});
				}
				else
				{
					// Cancelling the dialog drops any pending New or Open, so the user's original
					// action is abandoned.
					_saveAndNewPaperKindId = 0;
					_saveAndNewPending = false;
					_saveAndOpenStream = null;
				}
			}
		}
		#endregion

		/// <summary>
		/// Undoes up to the given number of steps, skipping any once nothing is left to undo, then
		/// returns to the last selection tool.
		/// </summary>
		internal void CancelCreateTool(int undoUnitToRemove)
		{
			for (int i = 0; i < undoUnitToRemove; i++)
			{
				if (ActiveDocument.CanUndo)
				{
					ActiveDocument.Undo(null);
				}
			}
			_designerService.ToolManager.ActiveTool = _designerService.ToolManager.LastSelectionTool;
		}

		/// <summary>
		/// Keeps the created work and returns to the last selection tool.
		/// </summary>
		internal void DoneCreateTool()
		{
			_designerService.ToolManager.ActiveTool = _designerService.ToolManager.LastSelectionTool;
		}

		private bool _IsInPrintMode;
		public bool IsInPrintMode
		{
			get
			{
				return _IsInPrintMode;
			}
			set
			{
				if (_IsInPrintMode != value)
				{
					var oldValue = _IsInPrintMode;
					_IsInPrintMode = value;
					OnIsInPrintModeChanged(oldValue, value);
				}
			}
		}

		/// <summary>
		/// Swaps the active view: the current view is closed and announced, then a print preview
		/// (entering) or default view (leaving) is opened, activated and announced, so bindings see
		/// both the gap and the new view.
		/// </summary>
		protected virtual void OnIsInPrintModeChanged(bool oldValue, bool newValue)
		{
			OnPropertyChanged("IsInPrintMode");
			if (newValue)
			{
				ViewService.CloseView(ActiveView, false);
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");

				var view = ActiveDocument.CreatePrintPreviewView();
				ViewService.OpenView(view);
				ViewService.ActiveView = view;
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");
			}
			else
			{
				ViewService.CloseView(ActiveView, false);
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");

				var view = ActiveDocument.CreateDefaultView();
				ViewService.OpenView(view);
				ViewService.ActiveView = view;
				OnPropertyChanged("ActiveView");
				OnPropertyChanged("Artboard");
			}
			OnPropertyChanged("ActiveViewModel");
			OnPropertyChanged("Settings");
		}
	}
}
