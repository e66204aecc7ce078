/*
 * Backs a tool panel whose content is either a property grid for one scene element or a file
 * lister rooted at a directory. The constructor picks the mode from its arguments. Setting IsOpen
 * raises cancellable Opening/Closing events, then wires or unwires the scene selection and
 * property-grid handlers through OnIsOpenChanged. Opening a lister entry creates an image,
 * metafile or rich-text node in the active zone inside one edit transaction, and DropCount
 * staggers where successive items land. Edits made in the property grid are written back to every
 * selected scene element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.Controls;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.Documents;
using Telranix.AldeTro.Data;
using Telranix.AldeTro.DesignSurface.Models;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Microsoft.Practices.Prism.Commands;
using BRAVATRO.Shell.AldeTro.Models;
using BRAVATRO.Shell.Properties;
namespace BRAVATRO.Shell.AldeTro.ViewModels {
	public class ToolViewModel : DisposableObject, INotifyPropertyChanged {
		private Tool _tool;
		private PropertyGrid _propertyGrid;
		private Lister _lister;
		private SceneElement _element;
		/// <summary>
		/// Child count of the active insertion point when the panel opened; AddedItemCount is
		/// measured against it.
		/// </summary>
		private int _initialItemCount;
		/// <summary>
		/// When set, replaces the tool's own icon; see Icon.
		/// </summary>
		private object _icon;
		private SceneViewModel _vm;
		private FileSystemListerDirectory _CurrentDirectory;
		private bool _IsOpen;

		public FileSystemListerDirectory CurrentDirectory {
			get {
				return _CurrentDirectory;
			}
			set {
				// Reacts only to a different reference, and hands the previous directory to the
				// change hook.
				if (_CurrentDirectory != value) {
					FileSystemListerDirectory value2 = _CurrentDirectory;
					_CurrentDirectory = value;
					OnCurrentDirectoryChanged(value2, value);
				}
			}
		}
		protected virtual void OnCurrentDirectoryChanged(FileSystemListerDirectory oldValue, FileSystemListerDirectory newValue) {
			OnPropertyChanged("CurrentDirectory");
		}
		public int AddedItemCount {
			get;
			set;
		}

		private bool _isEnabled = true;


		/// <summary>
		/// An element takes precedence: the panel becomes a property grid and the lister is never
		/// built. With neither an element nor a directory, no content is created and Child falls
		/// back to an empty Border. OpenFileCommand and RefreshCommand are only assigned in lister
		/// mode.
		/// </summary>
		public ToolViewModel(Tool tool, SceneViewModel vm, SceneElement element, FileSystemListerDirectory currentDirectory) {
			_vm = vm;
			_tool = tool;
			if (element != null) {
				_element = element;
				_propertyGrid = new PropertyGrid();
				return;
			}
			if (currentDirectory == null) {
				return;
			}
			CurrentDirectory = currentDirectory;
			_lister = new Lister {
				Width = 322.0
			};
			// Paths under the texts database get a single-column FilePanel. Any other directory
			// gets a virtualizing grid of 75×75 items with 20-high directory rows.
			if (currentDirectory.Path.StartsWith("database://texts")) {
				FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(FilePanel));
				_lister.ItemsPanel = new ItemsPanelTemplate(frameworkElementFactory);
				frameworkElementFactory.SetValue(FilePanel.ColumnsProperty, 1);
			} else {
				FrameworkElementFactory frameworkElementFactory2 = new FrameworkElementFactory(typeof(VirtualizingFilePanel));
				_lister.ItemsPanel = new ItemsPanelTemplate(frameworkElementFactory2);
				frameworkElementFactory2.SetValue(VirtualizingFilePanel.DirectoryHeightProperty, 20.0);
				frameworkElementFactory2.SetValue(VirtualizingFilePanel.ItemWidthProperty, 75.0);
				frameworkElementFactory2.SetValue(VirtualizingFilePanel.ItemHeightProperty, 75.0);
			}
			// Root and current directory are the same object, so the lister starts at its root.
			_lister.RootDirectory = CurrentDirectory;
			_lister.CurrentDirectory = CurrentDirectory;
			OpenFileCommand = new DelegateCommand<IListerEntry>(HandleOpenFileCommand);
			RefreshCommand = new DelegateCommand(HandleRefreshCommand);
			// The lister invokes these when an entry is opened or a refresh is requested.
			_lister.FileOpenCommand = OpenFileCommand;
			_lister.RefreshCommand = RefreshCommand;
		}

		public string Description {
			get;
			set;
		}

		/// <summary>
		/// Number of items placed since the panel last opened. Each new item is shifted by 10% of
		/// the box size per earlier drop.
		/// </summary>
		public int DropCount {
			get;
			set;
		}

		private void HandleRefreshCommand() {
			if (CurrentDirectory != null) {
				CurrentDirectory.Refresh();
			}
		}

		public DelegateCommand RefreshCommand {
			get;
			private set;
		}

		/// <summary>
		/// Requires the active insertion point to be a ZoneElement, since its size sets where items
		/// land. Only images, clipart and .txt entries produce nodes. Other entries are ignored and
		/// do not advance DropCount.
		/// </summary>
		private void HandleOpenFileCommand(IListerEntry entry) {
			ZoneElement zone = _vm.ActiveSceneInsertionPoint as ZoneElement;
			// Example: a zone of 800×600 has its centre at (400,300), so the 200×200 box's corner
			// is (300,200).
			Size boxSize = new Size(200.0, 200.0);
			Point zoneCentre = new Point(zone.Width * 0.5, zone.Height * 0.5);
			Point boxCorner = new Point(zoneCentre.X - boxSize.Width * 0.5,
									  zoneCentre.Y - boxSize.Height * 0.5);
			List<SceneElement> createdElements = new List<SceneElement>();
			List<IListerEntry> entries = new List<IListerEntry>();
			entries.Add(entry);
			// All nodes are created in one transaction, so one drop is one undo unit.
			using (SceneEditTransaction sceneEditTransaction =
				_vm.Document.CreateEditTransaction(Resources.PP_DropObjects)) {
				SceneElement sceneElement = _vm.ActiveSceneInsertionPoint as ZoneElement;
				foreach (IListerEntry current in entries) {
					FileSystemListerEntry fileSystemListerEntry = current as FileSystemListerEntry;
					if (fileSystemListerEntry != null) {
						if (fileSystemListerEntry.Path.IsImage()) {
							// With DropCount = 2 the corner moves by 2×200×0.1 = 40 on each axis,
							// e.g. from (300,200) to (340,240).
							Rect rect = new Rect(
								new Point(boxCorner.X + (DropCount * boxSize.Width * 0.1),
								boxCorner.Y + (DropCount * boxSize.Height * 0.1)),
								boxSize);
							// Falls back to a square 200×200 when the entry reports no positive
							// width. Height is taken together with width.
							double width = 200d;
							double height = 200d;
							if (fileSystemListerEntry.Width > 0) {
								width = fileSystemListerEntry.Width;
								height = fileSystemListerEntry.Height;
							}

							// Creates the node as a child of the zone; the index argument is -1.
							ImageElement imageElement =
								sceneElement.ViewModel.CreateSceneNode(sceneElement,
																		typeof(ImageDocumentNode),
																		-1) as ImageElement;
							createdElements.Add(imageElement);
							if (imageElement != null) {
								// Fits the natural size into the 200×200 box with Stretch.Uniform,
								// which keeps the aspect ratio. A 400×200 image, for example, is
								// scaled to 200×100.
								Rect stretchedBounds = Telranix.Core.BitmapHelper.GetStretchedBounds(rect,
																									   new Rect(0,
																										0,
																										width,
																										height),
																									   Stretch.Uniform);
								imageElement.Width = stretchedBounds.Width;
								imageElement.Height = stretchedBounds.Height;
								imageElement.TranslateX = stretchedBounds.X;
								imageElement.TranslateY = stretchedBounds.Y;
								imageElement.Path = fileSystemListerEntry.Path;
								imageElement.Copyright = fileSystemListerEntry.Copyright;
							}
							DropCount++;
						} else if (fileSystemListerEntry.Path.IsClipart()) {
							Rect rect = new Rect(
								new Point(boxCorner.X + (DropCount * boxSize.Width * 0.1),
								boxCorner.Y + (DropCount * boxSize.Height * 0.1)),
								boxSize);
							double width = 200d;
							double height = 200d;
							if (fileSystemListerEntry.Width > 0) {
								width = fileSystemListerEntry.Width;
								height = fileSystemListerEntry.Height;
							}
							MetafileElement metafileElement =
								sceneElement.ViewModel.CreateSceneNode(sceneElement,
																		typeof(MetafileDocumentNode),
																		-1) as MetafileElement;
							createdElements.Add(metafileElement);
							if (metafileElement != null) {
								Rect stretchedBounds =
									Telranix.Core.BitmapHelper.GetStretchedBounds(rect,
																					new Rect(0,
																					 0,
																					 width,
																					 height),
																					Stretch.Uniform);
								metafileElement.Width = stretchedBounds.Width;
								metafileElement.Height = stretchedBounds.Height;
								metafileElement.TranslateX = stretchedBounds.X;
								metafileElement.TranslateY = stretchedBounds.Y;
								metafileElement.Path = fileSystemListerEntry.Path;
							}
							DropCount++;
						} else if (fileSystemListerEntry.Path.EndsWith(".txt")) {
							Rect rect = new Rect(
								new Point(boxCorner.X + (DropCount * boxSize.Width * 0.1),
										   boxCorner.Y + (DropCount * boxSize.Height * 0.1)),
								boxSize);
							TextBlock textBlock = new TextBlock();
							textBlock.Text = fileSystemListerEntry.Copyright;
							bool addTitle = true;
							// A leading line break means no title field. Substring(2) drops the
							// two-character Windows newline.
							if (textBlock.Text.StartsWith(Environment.NewLine)) {
								addTitle = false;
								textBlock.Text = textBlock.Text.Substring(2);
							}
							// Measures the text wrapped at 190 wide with unlimited height to get
							// its natural size, then adds 10 of horizontal padding before fitting
							// it into the box.
							textBlock.Measure(new Size(190, double.PositiveInfinity));
							double width = textBlock.DesiredSize.Width + 10; //small pad
							double height = textBlock.DesiredSize.Height;
							RichTextElement richTextElement =
								sceneElement.ViewModel.CreateSceneNode(sceneElement,
																		typeof(RichTextDocumentNode),
																		-1) as RichTextElement;
							createdElements.Add(richTextElement);
							if (richTextElement != null) {
								Rect stretchedBounds =
									Telranix.Core.BitmapHelper.GetStretchedBounds(rect,
																					new Rect(0,
																					 0,
																					 width,
																					 height),
																					Stretch.Uniform);
								richTextElement.Width = stretchedBounds.Width;
								richTextElement.Height = stretchedBounds.Height;
								richTextElement.TranslateX = stretchedBounds.X;
								richTextElement.TranslateY = stretchedBounds.Y;
								// The title field, if any, is added before the body field. Both
								// refer to the same entry path.
								if (addTitle) {
									//Title
									richTextElement.AddTextField(new DbTextField {
										Path = fileSystemListerEntry.Path,
										IsTitle = true
									});
								}
								richTextElement.AddTextField(new DbTextField {
									Path = fileSystemListerEntry.Path,
									IsTitle = false
								});
							}
							DropCount++;
						}
					}
				}
				// Selects every created element, with the last one as the primary selection.
				if (createdElements.Count > 0) {
					_vm.ElementSelectionSet.SetSelection(createdElements, createdElements[createdElements.Count - 1]);
				}
				sceneEditTransaction.Commit();
			}
		}

		public DelegateCommand<IListerEntry> OpenFileCommand {
			get;
			private set;
		}
		public int UndoStackCount {
			get;
			set;
		}
		/// <summary>
		/// Undo units pushed since the panel opened. For example, a stack of 12 at opening and 15
		/// now gives 3.
		/// </summary>
		public int UndoUnitToRemove {
			get {
				return _vm.Document.UndoService.UndoStack.Count - UndoStackCount;
			}
		}
		/// <summary>
		/// Opening resets the per-session counters and baselines and attaches handlers. Closing
		/// detaches them and clears the grid's selection. Both branches turn off
		/// ElementDragCreateBehavior.AddToSelection.
		/// </summary>
		protected virtual void OnIsOpenChanged(bool oldValue, bool newValue) {
			OnPropertyChanged("IsOpen");
			if (IsOpen) {
				ElementDragCreateBehavior.AddToSelection = false;
				UndoStackCount = _vm.Document.UndoService.UndoStack.Count;
				DropCount = 0;
				AddedItemCount = 0;
				// Baseline for ViewModel_SelectionChanged's AddedItemCount calculation.
				_initialItemCount = _vm.ActiveSceneInsertionPoint.Children.Count;
				_vm.SelectionChanged += ViewModel_SelectionChanged;
				if (_element != null) {
					List<object> list = new List<object>();
					list.Add(_element);
					_propertyGrid.SetSelection(list, _element);
					List<object> selection = new List<object>();
					selection.Add(this._element);
					this._propertyGrid.SetSelection(selection, this._element);
					// These handlers exist only in element mode and are removed again on close or
					// dispose.
					this._propertyGrid.CollectionChanged += new CollectionChangedEventHandler<object>(PropertyGrid_CollectionChanged);
					this._propertyGrid.PropertyChanged += new PropertyChangedEventHandler<object>(PropertyGrid_PropertyChanged);
				}
				if (Opened != null) {
					Opened(this, EventArgs.Empty);
					return;
				}
			} else {
				ElementDragCreateBehavior.AddToSelection = false;
				_vm.SelectionChanged -= ViewModel_SelectionChanged;
				if (_element != null) {
					_propertyGrid.CollectionChanged -= PropertyGrid_CollectionChanged;
					_propertyGrid.PropertyChanged -= PropertyGrid_PropertyChanged;
					_propertyGrid.SetSelection(new List<object>(), null);
				}
				if (Closed != null) {
					Closed(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Recomputes how many children were added since opening. In element mode, once items have
		/// been added, the grid follows the scene selection so its edits reach the new elements.
		/// </summary>
		private void ViewModel_SelectionChanged(object sender, EventArgs e) {
			int itemCount = _vm.ActiveSceneInsertionPoint.Children.Count;
			this.AddedItemCount = itemCount - this._initialItemCount;
			if (this._element != null && this.AddedItemCount > 0) {
				List<object> list = new List<object>(this._vm.ElementSelectionSet.Selection);
				this._propertyGrid.SetSelection(list, this._vm.ElementSelectionSet.PrimarySelection);
			}
		}

		/// <summary>
		/// Looks up the named property on each selected element by reflection and treats its value
		/// as an IList. A null OldValue means an insert at Index, a null NewValue means a removal,
		/// and otherwise the item at Index is replaced. Default values are refreshed after each
		/// element.
		/// </summary>
		private void PropertyGrid_CollectionChanged(object sender, CollectionChangedEventArgs<object> e) {
			foreach (SceneElement sceneElement in this._propertyGrid.Selection) {
				PropertyInfo property = sceneElement.GetType().GetProperty(e.PropertyName);
				IList list = property.GetValue(sceneElement, null) as IList;
				if (e.OldValue == null) {
					list.Insert(e.Index, e.NewValue);
				} else if (e.NewValue == null) {
					list.RemoveAt(e.Index);
				} else {
					list[e.Index] = e.NewValue;
				}
				sceneElement.DocumentNode.UpdateDefaultValues();
			}
		}

		/// <summary>
		/// A Dictionary NewValue carries a separate value for each element, keyed by element. Any
		/// other value is applied unchanged to every element in the grid's selection.
		/// </summary>
		private void PropertyGrid_PropertyChanged(object sender, PropertyChangedEventArgs<object> e) {
			Dictionary<object, object> dictionary = e.NewValue as Dictionary<object, object>;
			if (dictionary != null) {
				foreach (KeyValuePair<object, object> current in dictionary) {
					SceneElement sceneElement = current.Key as SceneElement;
					sceneElement.SetPropertyValue(e.PropertyName, current.Value);
					sceneElement.DocumentNode.UpdateDefaultValues();
				}
			} else {
				foreach (SceneElement sceneElement2 in this._propertyGrid.Selection) {
					sceneElement2.SetPropertyValue(e.PropertyName, e.NewValue);
					sceneElement2.DocumentNode.UpdateDefaultValues();
				}
			}
		}
		/// <summary>
		/// A property grid exists only in element mode, so handlers are detached only then.
		/// </summary>
		protected override void DisposeManagedResources() {
			if (_propertyGrid != null) {
				_element.ViewModel.SelectionChanged -= ViewModel_SelectionChanged;
				_propertyGrid.CollectionChanged -= PropertyGrid_CollectionChanged;
				_propertyGrid.PropertyChanged -= PropertyGrid_PropertyChanged;
			}
			base.DisposeManagedResources();
		}
		public Tool Tool {
			get {
				return this._tool;
			}
		}
		public object Icon {
			get {
				return this._icon ?? this._tool.Icon;
			}
			set {
				this._icon = value;
			}
		}
		public string Name {
			get {
				return _tool.Caption;
			}
		}
		/// <summary>
		/// Returns the property grid, else the lister, else a new empty Border on each read.
		/// </summary>
		public UIElement Child {
			get {
				if (_propertyGrid != null) {
					return this._propertyGrid;
				}
				if (_lister != null) {
					return _lister;
				}
				return new Border();
			}
		}

		public event EventHandler Opened;
		public event EventHandler Closed;
		public event CancelEventHandler Opening;
		public event CancelEventHandler Closing;
		public bool IsEnabled {
			get {
				return _isEnabled;
			}
			set {
				if (_isEnabled != value) {
					_isEnabled = value;
					OnPropertyChanged("IsEnabled");
				}
			}
		}
		/// <summary>
		/// A handler of Opening or Closing can cancel the change. On cancel, the stored value is
		/// kept and IsOpen change is still raised, so a bound toggle re-reads the unchanged value.
		/// </summary>
		public bool IsOpen {
			get {
				return this._IsOpen;
			}
			set {
				if (this._IsOpen != value) {
					if (value) {
						if (this.Opening != null) {
							CancelEventArgs cancelEventArgs = new CancelEventArgs();
							this.Opening(this, cancelEventArgs);
							if (cancelEventArgs.Cancel) {
								this.OnPropertyChanged("IsOpen");
								return;
							}
						}
					} else {
						if (this.Closing != null) {
							CancelEventArgs cancelEventArgs2 = new CancelEventArgs();
							this.Closing(this, cancelEventArgs2);
							if (cancelEventArgs2.Cancel) {
								this.OnPropertyChanged("IsOpen");
								return;
							}
						}
					}
					// The field is updated before OnIsOpenChanged runs, because that method reads
					// IsOpen to choose its branch.
					bool oldValue = this._IsOpen;
					this._IsOpen = value;
					this.OnIsOpenChanged(oldValue, value);
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName) {
			if (this.PropertyChanged != null) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
