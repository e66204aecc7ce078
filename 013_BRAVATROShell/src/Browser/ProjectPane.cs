/*
 * Shows the project tray and keeps it in step with media selection and the editor's current
 * document. Selecting an unpinned element in the media view adds it to the shared
 * ProjectItemCollection, deselecting removes it, and pinned items ignore selection. When the
 * editor switches documents, the outgoing document's item gets a thumbnail, pixel size and a
 * temporary file, and a document that becomes dirty without an item gets a new pinned one.
 * Commands pin, unpin, save and load the tray through the collection, and ShowHint is recomputed
 * from its count after most changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Commands;
using Telranix.MediaExpert.Browser.Indexing;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Helpers;
using Microsoft.Win32;
using Telranix.Tools;

namespace BRAVATRO.Shell.Browser
{
		public class ProjectPane : Control
		{
				public static readonly DependencyProperty CurrentDocumentIsDirtyProperty;
				public static readonly DependencyProperty CurrentDocumentProperty;
				public static readonly DependencyProperty IsExpandedProperty;
				public static readonly DependencyProperty IsProcessingSuspendedProperty;
				public static readonly DependencyProperty ListHeightProperty;
				public static readonly DependencyProperty MediaViewProperty;
				public static readonly DependencyProperty ProcessingInfoProperty;
				public static readonly DependencyProperty ProjectItemCollectionProperty;
				public static readonly DependencyProperty ShowHintProperty;
				/// <summary>
				/// Reused buffer for the ProcessingInfo text, emptied after each use.
				/// </summary>
				private readonly StringBuilder _notificationSb;

				static ProjectPane()
				{
						CurrentDocumentProperty = DependencyProperty.Register("CurrentDocument", typeof (Document), typeof (ProjectPane), new UIPropertyMetadata(null, HandleCurrentDocumentChanged));
						CurrentDocumentIsDirtyProperty = DependencyProperty.Register("CurrentDocumentIsDirty", typeof (bool), typeof (ProjectPane), new UIPropertyMetadata(false, HandleCurrentDocumentIsDirtyChanged));
						IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof (bool), typeof (ProjectPane), new UIPropertyMetadata(HandleIsExpandedChanged));
						IsProcessingSuspendedProperty = DependencyProperty.Register("IsProcessingSuspended", typeof (bool), typeof (ProjectPane), new UIPropertyMetadata());
						// ListHeight starts as NaN until the first size change sets it, and
						// ShowHint starts true.
						ListHeightProperty = DependencyProperty.Register("ListHeight", typeof (double), typeof (ProjectPane), new UIPropertyMetadata(double.NaN));
						MediaViewProperty = DependencyProperty.Register("MediaView", typeof (MediaView), typeof (ProjectPane), new UIPropertyMetadata(HandleMediaViewChanged));
						ProcessingInfoProperty = DependencyProperty.Register("ProcessingInfo", typeof (string), typeof (ProjectPane), new UIPropertyMetadata());
						ProjectItemCollectionProperty = DependencyProperty.Register("ProjectItemCollection", typeof (ProjectItemCollection), typeof (ProjectPane), new UIPropertyMetadata());
						ShowHintProperty = DependencyProperty.Register("ShowHint", typeof (bool), typeof (ProjectPane), new UIPropertyMetadata(true));
						Current = null;

						// Makes the control look up its default style under the ProjectPane type
						// key.
						DefaultStyleKeyProperty.OverrideMetadata(typeof (ProjectPane), new FrameworkPropertyMetadata(typeof (ProjectPane)));
				}

				public ProjectPane()
				{
						SizeChanged += HandleProjectPaneSizeChanged;
						_notificationSb = new StringBuilder();

						// Setting MediaView here fires HandleMediaViewChanged, which subscribes to
						// the view's selection changes.
						ProjectItemCollection = ProjectItemCollection.Current;
						MediaView = MediaView.Current;

						PinProjectItemsCommand = new RelayCommand(HandlePinProjectItemsCommand);
						PinAllCommand = new RelayCommand(HandlePinAllCommand);
						UnpinAllCommand = new RelayCommand(HandleUnpinAllCommand);
						LoadProjectCommand = new RelayCommand(HandleLoadProjectCommand);
						SaveProjectCommand = new RelayCommand(HandleSaveProjectCommand);
						// Binding CurrentDocument to the editor's Document makes
						// HandleCurrentDocumentChanged run whenever the editor switches documents.
						this.Bind(CurrentDocumentProperty, EditorContext.Current, EditorContext.DocumentProperty);
						// IsProcessingSuspended has only a getter; its value comes only from this
						// binding.
						this.Bind(IsProcessingSuspendedProperty, MediaSourcesService.Current, MediaSourcesService.IsSuspendedProperty);
						
            MediaSourcesService.Current.ElementInstanceChanged += HandleCurrentElementInstanceChanged;

						Current = this;
				}

				/// <summary>
				/// For example, a pane 300 high gives a list height of 260.
				/// </summary>
				void HandleProjectPaneSizeChanged(object sender, SizeChangedEventArgs e) { ListHeight = e.NewSize.Height - 40; }

				/// <summary>
				/// Handles the CurrentElementInstanceChanged event.
				/// </summary>
				/// <param name="e">The <see cref="Telranix.MediaExpert.Browser.Indexing.ElementInstanceChangedArgs"/> instance containing the event data.</param>
				private void HandleCurrentElementInstanceChanged(ElementInstanceChangedArgs e)
				{
						string filename = e.ElementInstance.Filename;
						string sourceName = e.ElementInstance.MediaSource.Source.Name;

						// For example, file a.jpg from a source named Disk shows as "a.jpg [ Disk
						// ]".
						_notificationSb.AppendFormat("{0} [ {1} ]", filename, sourceName);
						ProcessingInfo = _notificationSb.ToString();
						// Resetting the length empties the buffer, so the next call does not
						// append to old text.
						_notificationSb.Length = 0;
				}

				private void HandleLoadProjectCommand(object obj)
				{
						var dlg = new OpenFileDialog
								  {
										  DefaultExt = ".NGMPROJECT",
										  Filter = Properties.Resources.NgmTrayProject + " (.NGMPROJECT) |*.NGMPROJECT"
								  };

						if (dlg.ShowDialog() == true)
						{
								ProjectItemCollection.Load(dlg.FileName);
						}

						// Recomputed even when the dialog was cancelled.
						ShowHint = (ProjectItemCollection.Count == 0);
				}

				/// <summary>
				/// Handles the PinAllCommand.
				/// </summary>
				/// <param name="obj">The obj.</param>
				private static void HandlePinAllCommand(object obj)
				{
						var projectItemCollection = ProjectItemCollection.Current;

						// Pins every item in the shared collection, including those without an
						// element instance.
						foreach (var unpinnedItem in projectItemCollection)
						{
								unpinnedItem.Pin();
						}
				}

				/// <summary>
				/// Handles the PinProjectItemsCommand.
				/// </summary>
				/// <param name="obj">The obj.</param>
				private static void HandlePinProjectItemsCommand(object obj)
				{
						// The parameter is expected to be the drop event's arguments; a null
						// parameter ends the command.
						var args = (DragEventArgs) obj;

						if (args == null) return;

						var projectItemCollection = ProjectItemCollection.Current;
						var mediaView = MediaView.Current.SelectedItems;

						// Only selected elements that already have a tray item are pinned; the
						// others are skipped.
						foreach (var selectedItem in mediaView)
						{
								var projectItem = projectItemCollection.GetProjectItemByElementInstance(selectedItem);

								if (projectItem != null)
										projectItem.Pin();
						}

						var expander = args.Source as Expander;

						// Expands the expander that raised the drop, so the pinned items are
						// visible.
						if (expander != null)
								expander.IsExpanded = true;
				}

				private void HandleSaveProjectCommand(object obj)
				{
						// An empty tray shows a message instead of opening the save dialog.
						if (ProjectItemCollection.Count == 0)
						{
								MessageDialog.Show(
										Properties.Resources.TheTrayIsEmpty,
										// ReSharper disable PossibleNullReferenceException
										Application.Current.MainWindow.Title,
										// ReSharper restore PossibleNullReferenceException
										MessageBoxButton.OK,
										MessageBoxImage.Hand,
										MessageBoxResult.OK);

								return;
						}

						var dlg = new SaveFileDialog
								  {
										  DefaultExt = ".NGMPROJECT",
										  Filter = Properties.Resources.NgmTrayProject + " (.NGMPROJECT) |*.NGMPROJECT"
								  };

						if (dlg.ShowDialog() == true)
						{
								// All items are saved, pinned or not, since onlyPinnedItem keeps
								// its default of false.
								ProjectItemCollection.Save(dlg.FileName);
						}
				}

				private void HandleSelectedionChanged(object sender, ElementInstanceSelectionChangedEventArgs e)
				{
						var elementInstance = e.ElementInstance;

						// Selection events without an element instance are ignored.
						if (elementInstance == null) return;

						UpdateItems(elementInstance);
				}

				/// <summary>
				/// Handles the UnpinAllCommand.
				/// </summary>
				/// <param name="obj">The obj.</param>
				private void HandleUnpinAllCommand(object obj)
				{
						// Loops over a ToList snapshot, so changes Unpin makes to the collection
						// do not disturb the enumeration.
						var items = ProjectItemCollection.Current.ToList();

						foreach (var pinnedItem in items)
						{
								// Items without an element instance, such as those created for
								// edited documents, stay pinned.
								if (pinnedItem.ElementInstance != null)
										pinnedItem.Unpin();
						}

						ShowHint = (ProjectItemCollection.Current.Count == 0);
				}

				/// <summary>
				/// Updates the items.
				/// </summary>
				/// <param name="elementInstance">The element instance.</param>
				private void UpdateItems(ElementInstance elementInstance)
				{
						var projectItemCollection = ProjectItemCollection.Current;
						// Items are matched by Uri holding the element Id as text; for example, Id
						// 42 matches Uri "42".
						string id = elementInstance.Id.ToString();
						var projectItem = projectItemCollection.FirstOrDefault(i => i.Uri == id);

						// Pinned items stay in the tray whatever happens to the selection.
						if (projectItem != null && projectItem.IsPinned) return;

						// Selecting adds a reference through AddItem; deselecting removes one
						// through RemoveItem, which drops the item only when the count reaches
						// zero.
						if (elementInstance.IsSelected)
						{
								// add ProjectItem
								projectItemCollection.AddItem(elementInstance);
						}
						else
						{
								// remove ProjectItem
								if (projectItem != null) projectItemCollection.RemoveItem(projectItem.Id);
						}

						ShowHint = (projectItemCollection.Count == 0);
				}

				/// <summary>
				/// Set by each constructor call, so it refers to the most recently built pane; it
				/// is null before any pane exists.
				/// </summary>
				public static ProjectPane Current { get; private set; }

				public Document CurrentDocument
				{
						get { return (Document) GetValue(CurrentDocumentProperty); }
						set { SetValue(CurrentDocumentProperty, value); }
				}

				private static void HandleCurrentDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
						var pane = (ProjectPane) d;
						var newDocument = (Document) e.NewValue;
						var oldDocument = (Document) e.OldValue;

						// The editor has switched away from the old document: its tray item keeps a
						// thumbnail and a temporary copy of it.
						if (oldDocument != null)
						{
								// Runs before the new document is handled, so the outgoing item is
								// detached from its document first.
								HandleDocumentUnloading(oldDocument, EventArgs.Empty);
						}

						if (newDocument == null)
						{
								// When no document follows, the dirty binding below is not moved
								// and stays on the old document.
								return;
						}

						var mainWindow = Application.Current.MainWindow as MainWindow;

						if (mainWindow != null)
						{
								var projectItem = mainWindow.ProjectStudioProjectItem;
								var projectStudioDocument = projectItem == null ? null : projectItem.Document;

								// The return-to-studio option shows only when the main window came
								// from the project studio and the new document is that studio
								// item's document.
								if (projectItem != null && mainWindow.IsFromPojectStudio)
										mainWindow.IsShowReturnToProjectStudio = (projectStudioDocument != null
																												  && projectStudioDocument == newDocument);
						}

						var projectItemCollection = ProjectItemCollection.Current;
						var existingItem = projectItemCollection.FirstOrDefault(i => i.Document == newDocument);

						// The thumbnail is filled in only once; an item that already has one keeps
						// it.
						if (existingItem != null
							&& existingItem.Thumbnail == null)
						{
								var sourceThumbnail = BitmapSourceHelper.CreateThumbnail(BitmapSourceHelper.Rasterize(newDocument,
																													  null,
																													  newDocument.
																															  DpiX,
																													  newDocument.DpiY));

								existingItem.Thumbnail = sourceThumbnail;
								// The cast truncates, so a width of 1023.7 gives 1023.
								existingItem.PixelWidth = (int) newDocument.Width;
								existingItem.PixelHeight = (int) newDocument.Height;
						}

						// Rebinding makes CurrentDocumentIsDirty follow the new document, so its
						// first edit triggers HandleCurrentDocumentIsDirtyChanged.
						pane.Bind(CurrentDocumentIsDirtyProperty, newDocument, Document.IsDirtyProperty);
				}

				private static void HandleDocumentUnloading(object sender, EventArgs e)
				{
						var document = sender as Document;

						if (document == null) return;

						var projectItem = ProjectItemCollection.Current.FirstOrDefault(i => i.Document == document);

						if (projectItem == null) return;

						// One raster serves both the thumbnail and the temporary file.
						var bitmapSource = BitmapSourceHelper.Rasterize(document,
																		null,
																		document.DpiX,
																		document.DpiY);
						var sourceThumbnail = BitmapSourceHelper.CreateThumbnail(bitmapSource);

						projectItem.Thumbnail = sourceThumbnail;
						projectItem.PixelWidth = (int) document.Width;
						projectItem.PixelHeight = (int) document.Height;

						projectItem.SaveTemporaryNgmFile(document, bitmapSource);
						projectItem.IsInEdition = false;
						// Clearing Document detaches the item, so later lookups by document no
						// longer find it; RemoveItem deletes its temporary file once the reference
						// count reaches zero.
						projectItem.Document = null;
				}

				public bool CurrentDocumentIsDirty
				{
						get { return (bool) GetValue(CurrentDocumentIsDirtyProperty); }
						set { SetValue(CurrentDocumentIsDirtyProperty, value); }
				}

				private static void HandleCurrentDocumentIsDirtyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
						var pane = (ProjectPane) d;

						// Only the change to dirty matters; becoming clean does nothing.
						if (!(bool) e.NewValue) return;

						var projectItemCollection = ProjectItemCollection.Current;
						var projectItem = projectItemCollection.FirstOrDefault(i => i.Document == pane.CurrentDocument);

						if (projectItem != null) return;

						// AddItem with no element instance always creates a new item, which is
						// then marked as in edition, pinned and tied to the current document.
						projectItem = projectItemCollection.AddItem();
						projectItem.IsInEdition = true;
						projectItem.IsPinned = true;
						projectItem.Document = pane.CurrentDocument;
				}

				public bool IsExpanded
				{
						get { return (bool) GetValue(IsExpandedProperty); }
						set { SetValue(IsExpandedProperty, value); }
				}

				private static void HandleIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
						var projectPane = (ProjectPane) d;

						// The hint shows only when the pane is expanded and the tray is empty.
						projectPane.ShowHint = (projectPane.IsExpanded
												&& projectPane.ProjectItemCollection.Count == 0);
				}

				public bool IsProcessingSuspended
				{
						get { return (bool) GetValue(IsProcessingSuspendedProperty); }
				}

				public double ListHeight
				{
						get { return (double) GetValue(ListHeightProperty); }
						set { SetValue(ListHeightProperty, value); }
				}

				public RelayCommand LoadProjectCommand { get; private set; }

				public MediaView MediaView
				{
						get { return (MediaView) GetValue(MediaViewProperty); }
						set { SetValue(MediaViewProperty, value); }
				}

				private static void HandleMediaViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
				{
						var projectPane = (ProjectPane) d;

						// Skipped in the designer, so no selection handler is hooked up there.
						if (DesignerProperties.GetIsInDesignMode(projectPane)) return;
						// Check if not previous MediaView 
						if (e.NewValue == e.OldValue) return;

						var oldCollection = (IEnumerable) e.OldValue;
						var newCollection = (IEnumerable) e.NewValue;

						if (oldCollection != null)
						{
								projectPane.MediaView.SelectionChanged -= projectPane.HandleSelectedionChanged;
						}

						if (newCollection == null) return;

						// Selection changes in the media view then drive UpdateItems through
						// HandleSelectedionChanged.
						projectPane.MediaView.SelectionChanged += projectPane.HandleSelectedionChanged;
				}

				public RelayCommand PinAllCommand { get; private set; }

				public RelayCommand PinProjectItemsCommand { get; private set; }

				public string ProcessingInfo
				{
						get { return (string) GetValue(ProcessingInfoProperty); }
						set { SetValue(ProcessingInfoProperty, value); }
				}

				public ProjectItemCollection ProjectItemCollection
				{
						get { return (ProjectItemCollection) GetValue(ProjectItemCollectionProperty); }
						set { SetValue(ProjectItemCollectionProperty, value); }
				}

				public RelayCommand SaveProjectCommand { get; private set; }

				public bool ShowHint
				{
						get { return (bool) GetValue(ShowHintProperty); }
						set { SetValue(ShowHintProperty, value); }
				}

				public RelayCommand UnpinAllCommand { get; private set; }
		}

		/// <summary>
		/// Pairs a tray item with a PublishingFilename string; it has no behaviour of its own.
		/// </summary>
		public class PublishingItem
		{
				public ProjectItem ProjectItem { get; set; }
				public string PublishingFilename { get; set; }
		}
}
