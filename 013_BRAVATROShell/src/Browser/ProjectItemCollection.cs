/*
 * Holds the tray's project items as a read-only observable list backed by a private writable
 * collection, with one shared instance taken from the application's resources. Items are
 * reference-counted: AddItem reuses the item for an element instance and counts up, and RemoveItem
 * counts down and drops the item only at zero. Collection changes and per-item changes are
 * gathered through delayed actions on the application dispatcher before DelayedCollectionChanged
 * or DelayedItemChanged fire. Save and Load round-trip the items as an XML array stored in a
 * single Project.xml part of a package file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Telranix.MediaExpert.Browser;
using Telranix.MediaExpert.Browser.Caching;
using Telranix.MediaExpert.Browser.Helpers;
using Telranix.MediaExpert.Browser.Organizing;
using Telranix.MediaExpert.Editor;

namespace BRAVATRO.Shell.Browser
{
		public sealed class ProjectItemCollection : ReadOnlyObservableCollection<ProjectItem>
		{
				/// <summary>
				/// Writable list handed to the base class; every add and remove goes through it,
				/// while callers only see the read-only wrapper.
				/// </summary>
				private readonly ObservableCollection<ProjectItem> _collection;
				/// <summary>
				/// Runs RaiseProjectItemChanged through the dispatcher after a delay; it is
				/// internal, so other code in the assembly can trigger it.
				/// </summary>
				internal readonly DelayRestartAction DelayProjectItemChanged;
				private readonly DelayRestartAction _delayProjectItemCollectionChanged;
				/// <summary>
				/// Cached shared instance, filled on the first read of Current.
				/// </summary>
				private static ProjectItemCollection _current;

				public ProjectItemCollection() : this(new ObservableCollection<ProjectItem>()) {}

				private ProjectItemCollection(ObservableCollection<ProjectItem> collection) : base(collection)
				{
						_collection = collection;
						DelayProjectItemChanged = new DelayRestartAction(RaiseProjectItemChanged, Application.Current.Dispatcher, 250);
						_delayProjectItemCollectionChanged = new DelayRestartAction(() =>
						                                                            {
								                                                            var handler = DelayedCollectionChanged;

								                                                            if (handler != null)
										                                                            handler(this, EventArgs.Empty);
						                                                            }, Application.Current.Dispatcher, 250);
				}
				
				public static ProjectItemCollection Current
				{
						// If the "ProjectItemCollection" resource is of another type, the as cast
						// gives null, nothing is cached and the lookup repeats on the next read.
						get { return _current ?? (_current = Application.Current.FindResource("ProjectItemCollection") as ProjectItemCollection); }
				}

				public ProjectItem AddItem(ElementInstance elementInstance = null)
				{
						// With a null element instance the lookup never matches, because it skips
						// items without one, so each such call creates a new item.
						var item = GetProjectItemByElementInstance(elementInstance) ?? new ProjectItem(elementInstance);

						if (!_collection.Any(i => i == item))
						{
								_collection.Add(item);
						}

						// Counts every call, whether the item is new or reused; adding the same
						// element twice gives Reference 2, so a single RemoveItem leaves it in the
						// tray.
						item.Reference++;
						return item;
				}

				public IEnumerable<ProjectItem> GetDownloadedProjectItems()
				{
						var cacheService = JobService.Current.CacheService;

						// Clears IsDownloaded on any item whose file the cache no longer resolves,
						// so the filter below sees the current state.
						foreach (var projectItem in _collection)
						{
								if (projectItem.IsDownloaded)
								{
										string localFile = cacheService.GetFilePath(projectItem.Uri);

										if (String.IsNullOrEmpty(localFile))
										{
												projectItem.IsDownloaded = false;
										}
								}
						}

						// Returns a snapshot list rather than a live query; items without an
						// element instance are left out.
						return _collection.Where(i => i.IsDownloaded && i.ElementInstance != null).ToList();
				}

				protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
				{
						base.OnCollectionChanged(args);

						// Each change calls Invalidate on the delayed action whose callback raises
						// DelayedCollectionChanged.
						_delayProjectItemCollectionChanged.Invalidate();
				}

				public ProjectItem GetProjectItemByDocument(Document document)
				{
						return document == null ? null : this.FirstOrDefault(i => i.Document == document);
				}

				public ProjectItem GetProjectItemByElementInstance(ElementInstance elementInstance)
				{
						var projectItem = this
								.FirstOrDefault(i => i.ElementInstance != null && i.ElementInstance == elementInstance);

						return projectItem;
				}

				public ProjectItem GetProjectItemByFilename(string filename)
				{
						var projectItem = this.FirstOrDefault(i => i.Filename == filename);

						return projectItem;
				}

				/// <summary>
				/// Does the same cache check as GetDownloadedProjectItems, but returns the items
				/// not yet downloaded.
				/// </summary>
				public IEnumerable<ProjectItem> GetProjectItemsToDownload()
				{
						var cacheService = JobService.Current.CacheService;

						foreach (var projectItem in _collection)
						{
								if (projectItem.IsDownloaded)
								{
										string localFile = cacheService.GetFilePath(projectItem.Uri);

										if (String.IsNullOrEmpty(localFile))
										{
												projectItem.IsDownloaded = false;
										}
								}
						}

						return _collection.Where(i => !i.IsDownloaded && i.ElementInstance != null).ToList();
				}

				public void Load(string filename)
				{
						// A missing file, or a package without the Project.xml part, ends loading
						// with nothing changed.
						if (!File.Exists(filename)) return;

						var mediaView = MediaView.Current;
						var projectUri = PackUriHelper.CreatePartUri(new Uri("/Project.xml", UriKind.Relative));


						using (var projectPackage = Package.Open(filename, FileMode.Open, FileAccess.Read))
						{
								if (!projectPackage.PartExists(projectUri)) return;

								var projectPart = projectPackage.GetPart(projectUri);
								var projectStream = projectPart.GetStream(FileMode.Open);
								var xmlSerializer = new XmlSerializer(typeof (ProjectItem[]));

								using (var reader = new StreamReader(projectStream))
								using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
								{
										var array = (ProjectItem[]) xmlSerializer.Deserialize(xmlReader);

										foreach (var projectItem in array)
										{
												// The first null entry stops the whole loop, not
												// just that entry.
												if (projectItem == null) break;

												long id;

												// Uri holds the element instance Id as text; for
												// example, Uri "42" matches the element with Id 42,
												// while non-numeric Uris and Ids absent from the
												// media view are skipped.
												if (long.TryParse(projectItem.Uri, out id))
												{
														var elementInstance = mediaView.FirstOrDefault(e => e.Id == id);

														if (elementInstance != null)
														{
																projectItem.ElementInstance = elementInstance;
																// Selects the element in the media view; the loaded
																// item is not added here, and only its pin state and
																// Id are copied onto an item already in the list for
																// that element.
																elementInstance.IsSelected = true;

																for (var i = Count - 1; i > -1; i--)
																{
																		// ReSharper disable InconsistentNaming
																		var pi = Items[i];
																		// ReSharper restore InconsistentNaming

																		if (pi.ElementInstance == elementInstance)
																		{
																				// Restores the saved pin state and Id onto the first
																				// match found, searching from the end.
																				pi.IsPinned = projectItem.IsPinned;
																				pi.Id = projectItem.Id;

																				break;
																		}
																}
														}
												}
										}
								}
						}
				}

				/// <summary>
				/// Passes each changed item once to DelayedItemChanged, clearing IsChanged first;
				/// with no subscriber, the flags stay set for a later run.
				/// </summary>
				private void RaiseProjectItemChanged()
				{
						var handler = DelayedItemChanged;

						if (handler == null) return;

						for (var i = Count - 1; i > -1; i--)
						{
								var projectItem = Items[i];

								if (!projectItem.IsChanged) continue;

								projectItem.IsChanged = false;
								handler(projectItem);
						}
				}

				public void RemoveItem(Guid id)
				{
						var item = _collection.FirstOrDefault(i => i.Id == id);

						if (item == null) return;
						// The item stays while other references remain.
						if ((--item.Reference) > 0) return;

						// The temporary copy saved when its document was unloaded is deleted only
						// when the last reference goes.
						if (!String.IsNullOrEmpty(item.TemporaryNgmFilename))
								File.Delete(item.TemporaryNgmFilename);

						_collection.Remove(item);
						item.ElementInstance = null;
				}

				public void Save(string filename, bool onlyPinnedItem = false)
				{
						// An empty tray writes nothing, so an existing file at that path is left
						// untouched.
						if (_collection.Count == 0) return;

						// Deferred filter, evaluated by ToArray below.
						var collection = onlyPinnedItem ? _collection.Where(i => i.IsPinned) : _collection;
						var projectUri = PackUriHelper.CreatePartUri(new Uri("/Project.xml", UriKind.Relative));

						// FileMode.Create replaces any existing package at that path.
						using (var projectPackage = Package.Open(filename, FileMode.Create))
						{
								var projectPackagePart = projectPackage.CreatePart(projectUri, "text/xml");

								if (projectPackagePart != null)
										using (var projectStream = projectPackagePart.GetStream())
										{
												var xmlSerializer = new XmlSerializer(typeof (ProjectItem[]));

												xmlSerializer.Serialize(projectStream, collection.ToArray());
										}
						}
				}

				public event EventHandler DelayedCollectionChanged;
				public event Action<ProjectItem> DelayedItemChanged;
		}
}
